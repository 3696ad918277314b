/*
 * Windows Forms editor for an information-service request in format 5.03, built on
 * CreateInfoRequest5Form. It adds a fifth request type, a PDF response option, a button that turns
 * one chosen OKTMO code and several chosen KBK codes into grid rows, and a second tax-agency
 * picker shown only for type 5. Five requestFormState fields act as per-type slots.
 * requestType_DropDown writes the outgoing type's control values into its slot before the list
 * opens, and requestType_SelectedIndexChanged reads the incoming type's slot and reconfigures the
 * controls. generateXml hands the form to ION503Generator and then takes payerAbn from
 * ION501Generator.npAbn.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Courier.NET;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.VisualComponents;
using Courier.NET.standard_plugins;
using Courier.NET.GUI;
using Courier.NET.Interface;

using MelveLin.util;
using MelveLin.GUI;
using MelveLin.engine;
using TcKs.MSOffice.Excel;
using TcKs.MSOffice.Common.API;


namespace CourierPluginNalogPFR
{
    [CourierDocForm]
    public class CreateInfoRequest503Form : CreateInfoRequest5Form
    {
        /// <summary>
        /// Snapshot of control settings for one request type. Being a struct, getState hands out a
        /// copy, while setState changes the stored field through ref.
        /// </summary>
        public struct requestFormState {
            public bool OneWindowModeState { get; set; }
            public string TaxCode { get; set; }
            public bool EndDateVisible { get; set; }
            public bool OKTMOAnable { get; set; }
            public int ResponseType { get; set; }
            public bool IsAllOrganizationCBENable { get; set; }
        }

        /// <summary>
        /// Slots for request-type values "1" to "5"; init fills their defaults, for example slot 5
        /// with tax code "0000".
        /// </summary>
        private requestFormState requestState1;
        private requestFormState requestState2;
        private requestFormState requestState3;
        private requestFormState requestState4;
        private requestFormState requestState5;

        public Courier.NET.VisualComponents.ReferencePickerWithDropdown extraNoCode;
        private System.Windows.Forms.Label extraNoLabel;
        public System.Windows.Forms.Button addOKTMOcouple;
        /// <summary>
        /// Dates saved when type 5 overwrites the date pickers; they are put back when type 2 is
        /// chosen.
        /// </summary>
        DateTime sD = DateTime.Now;
        DateTime eD = DateTime.Now;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// While plugins are loading, only the document identity is set and no controls are
        /// created.
        /// </summary>
        public CreateInfoRequest503Form()
        {
            this.DocType = "ION-REQUEST5";
            this.DocCode = knd;
            DocVersion = "5.03";

            if (GenericPluginsManager.pluginsLoadingInProgress)
                return;
            InitializeComponent();
            taxAgency.textBox.MaxLength = 4;
            extraNoCode.textBox.MaxLength = 4;
            // The lines match the five values each row gets in addOKTMOcouple_Click: a 20-digit
            // KBK key first and an 8-digit-or-empty OKTMO key fourth.
            grid.CheckPattern = "^(\\d{20})$\r\n*\r\n^(\\d{11}|)$\r\n^(\\d{8}|)$\r\n*";
            extraNoCode.SelectCriteria = taxAgency.SelectCriteria;
            // Copies typed text into the picker's value on every keystroke, so the value follows
            // the text even without a reference lookup.
            extraNoCode.textBox.TextChanged += (s,e) => extraNoCode.setValue(extraNoCode.textBox.Text);
        }

        /// <summary>
        /// The version is set before base.init2 runs, then the OKTMO column is shown and the PDF
        /// and fifth request entries are appended.
        /// </summary>
        protected override void init2()
        {
            DocVersion = "5.03";
            base.init2();
            grid.Columns[3].Visible = true;
            responseType.Items.Add("PDF");

            requestType.Items.Add("КНД 1120101 \"Справка об исполнении обязанности по уплате налогов, сборов, страховых взносов, пеней, штрафов, процентов\"|5");
             if (mode0000CheckBox.Checked)
                taxAgency.setValue("0000");

            taxAgency.textBox.MaxLength = 4;
        }

        /// <summary>
        /// Defaults per slot: slot 1 takes the payer's tax code, types 2 and 4 allow OKTMO, types 3
        /// and 5 show the end date, and slot 5 is fixed to "0000" with the whole-organization
        /// checkbox locked.
        /// </summary>
        public override void init(CourierEngine engine)
        {
            base.init(engine);
            requestState1.TaxCode = payerAbn.getExtProperty("КодНО");
            requestState2.OKTMOAnable = true;
            requestState4.OKTMOAnable = true;
            requestState3.EndDateVisible = true;
            requestState5.TaxCode = "0000";
            requestState5.EndDateVisible=true;
            requestState1.IsAllOrganizationCBENable = mode0000CheckBox.Enabled;

            requestState5.IsAllOrganizationCBENable = false;
        }

        public override string generateXml()
        {
            XmlDocument pp = CourierPluginNalogPFR.standard_plugins.nalog534.ION.ION503Generator.FillIONDocument(this);
            payerAbn = CourierPluginNalogPFR.standard_plugins.nalog534.ION.ION501Generator.npAbn;
            return XmlUtil.serializeToXmlString(pp);
        }

        /// <summary>
        /// The slot is read before the base handler runs. A value outside "1" to "5" leaves the
        /// state at default, so the one-window checkbox is cleared.
        /// </summary>
        private void requestType_SelectedIndexChanged(object sender, EventArgs e)
        {
            string req = (requestType.SelectedItem as TextAndValueItem).value;
            requestFormState state = new requestFormState();
            getState(req, ref state);

            base.requestType_SelectedIndexChanged(sender, e);
            // Only types 2 and 4 can add OKTMO-KBK pairs.
            addOKTMOcouple.Enabled = (req == "2" || req == "4");
            mode0000CheckBox.Checked = state.OneWindowModeState;

            if (req == "2")
            {
                startDate.Value = sD;
                endDate.Value = eD;
            }

            // Re-enables what type 5 locks and hides the extra agency picker.
            if (req != "5")
            {
                taxAgency.Enabled = true;
                responseType.Enabled = true;
                kppTextBox.Enabled = isKppEnable();
                mode0000CheckBox.Enabled = requestState1.IsAllOrganizationCBENable;
                extraNoCode.Enabled = extraNoCode.Visible = extraNoLabel.Visible = false;
            }
          
            // Type 5 uses a single "as of" date set to today, the first response type,
            // whole-organization mode and agency "0000". Any other type gets back the tax code
            // saved in slot 1, if one is set.
            if (req == "5")
            {
                // Saves the dates before they are overwritten, so a later switch to type 2
                // restores them.
                sD = startDate.Value;
                eD = endDate.Value;

                endDate.Enabled = endDate.Visible = false;
                label19.Visible = false;

                startDate.Enabled = startDate.Visible = true;  
                startDate.Value = DateTime.Now;
                label18.Visible = true;
                label18.Text = " На дату";
                label17.Visible = false; 
                year.Visible = false; 
                responseType.Enabled = false;
                responseType.SelectedIndex = 0;
                mode0000CheckBox.Enabled = true;
                mode0000CheckBox.Checked = true;
                kppTextBox.Enabled = false;
                extraNoCode.Enabled = extraNoCode.Visible = extraNoLabel.Visible = !Courier.NET.engine.CourierEngine.isOneWindowMode();

                taxAgency.setValue("0000");
                taxAgency.Enabled = false;
            }
            else if (!string.IsNullOrWhiteSpace(requestState1.TaxCode))
                    taxAgency.setValue(requestState1.TaxCode);

            // Runs after all enabling above, so it sees the final control state.
            performKppUsing();
        }

        /// <summary>
        /// Every KBK picked in one dialog gets its own row, and all those rows share the single
        /// OKTMO picked first.
        /// </summary>
        private void addOKTMOcouple_Click(object sender, EventArgs e)
        {
            CourierRefEntry OKTMO;
            if (FIASBtn.Checked)
            {
                using (var fiasForm = new FIASOnlineForm())
                {
                    OKTMO = fiasForm.getOKTMO();
                }
            }
            else
            {
                using (ReferenceForm rf = new ReferenceForm())
                {
                    rf.CategoryName = "OKTMO";
                    OKTMO=rf.showSelectSingleDialog();
                }
            }

            // A cancelled OKTMO picker adds nothing.
            if (OKTMO == null) return;

            // A longer key is cut only if the user agrees, e.g. "12345678901" becomes "12345678";
            // declining adds nothing.
            if (OKTMO.Key.Length != 8)
            {
                if (!CourierGUI.Instance.showWarningDlgYesNo("В ИОН Вы можете вводить только 8-значные коды ОКТМО (требование формата).\r\n" + 
                    "Усечь до первых 8 цифр (код муниципального образования)?"))
                {
                    return;
                }
                OKTMO.Key = OKTMO.Key.Substring(0, 8);
            }

            using (var refForm = new ReferenceForm())
            {
                refForm.CategoryName = "KBK";
                List<CourierRefEntry> KBKs = refForm.showSelectMiltipleDialog(null);
                // A cancelled or empty KBK selection adds no rows.
                if (KBKs == null)
                    return;
                if (KBKs.Count == 0)
                    return;
                foreach (CourierRefEntry entry in KBKs)
                {
                   int rowIndex = grid.Rows.Add(entry.Key, entry.Value, string.Empty, OKTMO.Key, OKTMO.Value);
                   // Each row is coloured by its own KBK code.
                   grid.Rows[rowIndex].DefaultCellStyle.BackColor = ReferenceKBKPlugin.getKBKItemColor(entry.Key);
                }
            }
        }

        protected override bool customCheck()
        {
            if (!base.customCheck())
                return false;

            return true;
        }

        private void taxAgency_TextChanged(object sender, EventArgs e)
        {
            // KPP is disabled for agency "0000", when isKppEnable reports false, or when the fifth
            // list entry is selected.
            if (taxAgency.textBox.Text == "0000" || !isKppEnable() || requestType.SelectedIndex == 4)
                kppTextBox.Enabled = false;
            else
                kppTextBox.Enabled = true;
        }

        protected override void npChangePressed(object sender)
        {
            base.npChangePressed(sender);
        }

        /// <summary>
        /// DropDown fires before the list opens, so SelectedItem is still the type being left, and
        /// its settings go into that type's slot.
        /// </summary>
        private void requestType_DropDown(object sender, EventArgs e)
        {
            string req = (requestType.SelectedItem as TextAndValueItem).value;

            switch (req)
            { 
                case "1":
                    setState(ref requestState1);
                    break;
                case "2":
                    setState(ref requestState2);
                    break;
                case "3":
                    setState(ref requestState3);
                    break;
                case "4":
                    setState(ref requestState4);
                    break;
                case "5":
                    setState(ref requestState5);
                    break;
            }

            if (req != "5")
            {
                // An empty agency box falls back to the payer's КодНО, so the selection handler
                // has a code to restore.
                requestState1.TaxCode = string.IsNullOrWhiteSpace(taxAgency.textBox.Text) ? payerAbn.getExtProperty("КодНО") : taxAgency.textBox.Text;
            }
        }

        /// <summary>
        /// Stores only end-date visibility, the checkbox state and the response index; the other
        /// fields keep their values.
        /// </summary>
        private void setState(ref requestFormState state)
        {
            state.EndDateVisible = endDate.Visible;
            state.OneWindowModeState = mode0000CheckBox.Checked;
            state.ResponseType = responseType.SelectedIndex;
        }

        /// <summary>
        /// An unknown value leaves state unchanged.
        /// </summary>
        private void getState(string s, ref requestFormState state)
        {
            switch (s)
            {
                case "1":
                    state = requestState1;
                    break;
                case "2":
                    state = requestState2;
                    break;
                case "3":
                    state = requestState3;
                    break;
                case "4":
                    state = requestState4;
                    break;
                case "5":
                    state = requestState5;
                    break;
            }
        }


        #region Windows Form

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Creates only the three new controls and adjusts inherited ones. extraNoCode starts
        /// hidden and disabled until type 5 shows it.
        /// </summary>
        private void InitializeComponent()
        {
            this.addOKTMOcouple = new System.Windows.Forms.Button();
            this.extraNoCode = new Courier.NET.VisualComponents.ReferencePickerWithDropdown();
            this.extraNoLabel = new System.Windows.Forms.Label();
            this.groupBox4.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.extraNoCode);
            this.groupBox4.Controls.Add(this.extraNoLabel);
            this.groupBox4.Location = new System.Drawing.Point(0, 138);
            this.groupBox4.Controls.SetChildIndex(this.label17, 0);
            this.groupBox4.Controls.SetChildIndex(this.label18, 0);
            this.groupBox4.Controls.SetChildIndex(this.label19, 0);
            this.groupBox4.Controls.SetChildIndex(this.taxAgency, 0);
            this.groupBox4.Controls.SetChildIndex(this.year, 0);
            this.groupBox4.Controls.SetChildIndex(this.startDate, 0);
            this.groupBox4.Controls.SetChildIndex(this.endDate, 0);
            this.groupBox4.Controls.SetChildIndex(this.requestType, 0);
            this.groupBox4.Controls.SetChildIndex(this.responseType, 0);
            this.groupBox4.Controls.SetChildIndex(this.requestParam2, 0);
            this.groupBox4.Controls.SetChildIndex(this.requestParam3, 0);
            this.groupBox4.Controls.SetChildIndex(this.requestParam5, 0);
            this.groupBox4.Controls.SetChildIndex(this.extraNoLabel, 0);
            this.groupBox4.Controls.SetChildIndex(this.extraNoCode, 0);
            // 
            // requestType
            // 
            this.requestType.DropDown += new System.EventHandler(this.requestType_DropDown);
            this.requestType.SelectedIndexChanged += new System.EventHandler(this.requestType_SelectedIndexChanged);
            // 
            // taxAgency
            // 
            this.taxAgency.TextChanged += new System.EventHandler(this.taxAgency_TextChanged);
            // 
            // addPairButton
            // 
            this.addPairButton.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(1)))));
            this.addPairButton.Location = new System.Drawing.Point(3, 12);
            this.addPairButton.Size = new System.Drawing.Size(176, 23);
            this.addPairButton.UseCompatibleTextRendering = true;
            // 
            // removePairButton
            // 
            this.removePairButton.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(1)))));
            this.removePairButton.Location = new System.Drawing.Point(3, 39);
            this.removePairButton.Size = new System.Drawing.Size(358, 23);
            this.removePairButton.Text = "Удалить ОКАТО (ОКТМО) - КБК";
            this.removePairButton.UseCompatibleTextRendering = true;
            // 
            // kppTextBox
            // 
            this.kppTextBox.ToolTipText = "КПП, по которому запрашивается услуга.\r\n Должен быть пустым для ФЛ и при запросе" +
    " в целом по организации!";

            // 
            // mode0000CheckBox
            // 
            this.mode0000CheckBox.ForeColor = System.Drawing.Color.FloralWhite;
            this.mode0000CheckBox.Location = new System.Drawing.Point(396, 17);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Black;
            this.panel1.Controls.Add(this.addOKTMOcouple);
            this.panel1.Location = new System.Drawing.Point(0, 353);
            this.panel1.Controls.SetChildIndex(this.F12HintLabel, 0);
            this.panel1.Controls.SetChildIndex(this.removePairButton, 0);
            this.panel1.Controls.SetChildIndex(this.addPairButton, 0);
            this.panel1.Controls.SetChildIndex(this.mode0000CheckBox, 0);
            this.panel1.Controls.SetChildIndex(this.addOKTMOcouple, 0);
            // 
            // F12HintLabel
            // 
            this.F12HintLabel.ForeColor = System.Drawing.Color.FloralWhite;
            // 
            // addOKTMOcouple
            // 
            this.addOKTMOcouple.BackColor = System.Drawing.Color.Transparent;
            this.addOKTMOcouple.Location = new System.Drawing.Point(185, 12);
            this.addOKTMOcouple.Name = "addOKTMOcouple";
            this.addOKTMOcouple.Size = new System.Drawing.Size(176, 23);
            this.addOKTMOcouple.TabIndex = 9;
            this.addOKTMOcouple.Text = "Добавить пару ОКТМО-КБК";
            this.addOKTMOcouple.UseVisualStyleBackColor = false;
            this.addOKTMOcouple.Click += new System.EventHandler(this.addOKTMOcouple_Click);
            // 
            // extraNoCode
            // 
            this.extraNoCode.CheckPattern = "\\d{4}";
            this.extraNoCode.Description = "Налоговый орган";
            this.extraNoCode.DontCheckEmpty = false;
            this.extraNoCode.Enabled = false;
            this.extraNoCode.ExternalXMLField = null;
            this.extraNoCode.ExternalXMLWriteEmpty = false;
            this.extraNoCode.form = null;
            this.extraNoCode.IsDocHeader = false;
            this.extraNoCode.IsExternalXMLAttr = false;
            this.extraNoCode.Location = new System.Drawing.Point(263, 19);
            this.extraNoCode.Name = "extraNoCode";
            this.extraNoCode.ReferenceCategory = "AGENCIES";
            this.extraNoCode.Required = true;
            this.extraNoCode.SelectCriteria = "";
            this.extraNoCode.Size = new System.Drawing.Size(94, 26);
            this.extraNoCode.TabIndex = 30;
            this.extraNoCode.ToolTipText = null;
            this.extraNoCode.UseKeyAsValueText = true;
            this.extraNoCode.Visible = false;
            this.extraNoCode.XmlTagName = "ExtraTaxAgency";
            // 
            // extraNoLabel
            // 
            this.extraNoLabel.AutoSize = true;
            this.extraNoLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.extraNoLabel.Location = new System.Drawing.Point(169, 26);
            this.extraNoLabel.Name = "extraNoLabel";
            this.extraNoLabel.Size = new System.Drawing.Size(88, 13);
            this.extraNoLabel.TabIndex = 31;
            this.extraNoLabel.Text = "НО отправки:";
            this.extraNoLabel.Visible = false;
            // 
            // CreateInfoRequest503Form
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(748, 422);
            this.Description = "Запрос на ИОН 5.02";
            this.Name = "CreateInfoRequest503Form";
            this.Text = "Запрос на информационное обслуживание v 5.03";
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

    }
}
