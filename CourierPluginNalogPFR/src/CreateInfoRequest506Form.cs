/*
 * Edits one information-service request document in a dialog and turns its fields into an
 * IONRequest506 generator for XML output. edit loads the node, or the last saved content, shows
 * the dialog and, on OK, writes the controls back into the node. customCheck validates input, and
 * onOKPressed fills the Description text. The chosen service code decides which dates are
 * required, and the chosen payer sets payerAbn, IsSenderUL and whether KPP can be edited.
 * fillGeneratorData reads the controls directly and also sets IsWarrantNeeded, so that flag is
 * only current after a generation call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

using MelveLin;
using MelveLin.util;
using MelveLin.engine;
using MelveLin.GUI;

using Courier.NET;
using Courier.NET.engine;
using Courier.NET.DB;
using Courier.NET.GUI;
using Courier.NET.VisualComponents;

using System.Xml;
using System.Xml.Schema;

using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents.ION;


namespace CourierPluginNalogPFR
{
    [CourierDocForm]
    public partial class CreateInfoRequest506Form : CourierDocumentBaseForm 
    {
        /// <summary>
        /// Used as the DocCode of the documents this form creates.
        /// </summary>
        public const string knd = "1166101";
        /// <summary>
        /// Derived from the payer code length: a code of 10 characters gives true and any other
        /// length gives false. Set by npChangePressed and isKppEnable.
        /// </summary>
        public bool IsSenderUL { get; set; } // НП - физ-лицо или юр-лицо

        /// <summary>
        /// Abonent the request is made for. It stays null until the payer combo changes or
        /// isKppEnable runs, and kppTextBox_DropDown reads its routes.
        /// </summary>
        public CourierAbonent payerAbn = null;
        protected string currentOrgDirectorFIO = "";

        public ToolStripButton FIASBtn;

        /// <summary>
        /// Written by fillGeneratorData: true when a payer other than the current organization is
        /// chosen or an own warrant is needed for the signer.
        /// </summary>
        public bool IsWarrantNeeded;

        public CreateInfoRequest506Form()
            : base()
        {
            DocType = "ION-REQUEST5";
            DocCode = knd;
            DocVersion = "5.06";

            // An instance created while plugins are still loading gets no controls and skips
            // init2.
            if (GenericPluginsManager.pluginsLoadingInProgress)
                return;

            InitializeComponent();

            // Initialization errors are swallowed so that construction still completes.
            try
            {
                init2();
            }
            catch
            {
            }
        }

        protected virtual void init2()
        {
            try
            {
                setFormsStateDir();
            }
            catch
            {
            }

            if (!DesignMode)
            {
                fillServicesBox();

                currentOrgDirectorFIO = CourierAbonentNP.getDirectorFIO(CourierEngine.Instance.LocalOrganization);

                // In one-window mode any tax agency may be picked. Otherwise the picker is limited
                // to active, unblocked НО abonents, and, when domain checking is on, to those
                // whose email ends with the local organization's domain.
                if (CourierEngine.isOneWindowMode())
                    taxAgency.SelectCriteria = "";
                else
                {
                    // An email of the form x@host keeps "@host". Without '@', or with '@' as the
                    // first character, the whole string is used as the suffix.
                    string domain = Engine.LocalOrganization.email;
                    if (domain.IndexOf("@") > 0)
                        domain = domain.Substring(domain.IndexOf("@"));

                    // Single quotes in the domain are doubled because the domain is pasted into an
                    // SQL string literal.
                    taxAgency.SelectCriteria = "REF_KEY IN (SELECT ABN_CODE FROM ABONENTS WHERE ABN_TYPE='НО' AND ABN_DELETED=0 AND ABN_BLOCKED=0 " +
                        (DefaultCreateDocPlugin.isCheckRcptByDomainNeeded() ? "AND ABN_EMAIL LIKE '%" + domain.Replace("'", "''") + "'" : "") + ")";
                }

                if (CourierAbonentNP.isAccRepresantative(Engine.LocalOrganization) == false)
                    npComboBox.SQLQuery = "SELECT * FROM ABONENTS WHERE ABN_TYPE='...'"; // заплатка "не официальный представитель"

                NonReqHintLabel.BackColor = CourierTextBox.NOT_REQUIRED_BGCOLOR;

                // Index 0 of both combos is a placeholder for the current organization and its
                // director. fillGeneratorData and npChangePressed treat index 0 that way, so the
                // item is relabelled here rather than removed.
                npComboBox.SelectedIndex = 0;
                npComboBox.Items[0] = Engine.LocalOrganization.code + " " + Engine.LocalOrganization.Name + " (текущая организация)";
                signerComboBox.Items[0] = currentOrgDirectorFIO + " (руководитель текущей организации)";
                signerComboBox.SelectedIndex = 0;

                responseType.SelectedIndex = 0;
                // The default period is the last 14 days up to now.
                startDate.Value = DateTime.Now.AddDays(-14.0);
                endDate.Value = DateTime.Now;
            }
        }

        protected virtual void fillServicesBox()
        {
            // Fills seven services, codes 3 to 9, each as name|code text. The code is read back as
            // the item's value, so index 0 is code 3 and index 4 is code 7, the case the
            // SelectedIndex != 4 checks single out.
            requestType.Items.Clear();
            for (int i = 3; i < 10; i++)
            {
                string code = i.ToString();
                requestType.Items.Add(IONRequest506.getServiceName(code) + "|" + code);
            }
        }

        public override void init(CourierEngine engine)
        {
            base.init(engine);
        }

        protected bool isMode0000()
        {
            return false;
        }

        protected void updateDescription()
        {
            try
            {
                // Description becomes the service text plus, when the period is used, its range,
                // e.g. "<service> с <start> по <end>" in the pickers' inner date format. Any error
                // leaves whatever had been set so far.
                string s = (requestType.SelectedItem as TextAndValueItem)?.text ?? "";

                Description = s;

                if (startDate.Required || startDate.Checked)
                {
                    Description += " с " + startDate.dateToInnerFormat(startDate.Value) + " по "
                        + endDate.dateToInnerFormat(endDate.Value);
                }

            }
            catch { }

        }

        /// <summary>
        /// Builds the generator from the current controls and returns its XML document as a string.
        /// As a side effect, IsWarrantNeeded is refreshed.
        /// </summary>
        public virtual string generateXml()
        {
            IONRequest506 gen = fillGeneratorData(this);
            System.Xml.XmlDocument xmlDoc = gen.generateXml();
            return MelveLin.util.XmlUtil.serializeToXmlString(xmlDoc);
        }

        /// <summary>
        /// Reads the controls as they are, without validating them; consistency checks live in
        /// customCheck.
        /// </summary>
        public static IONRequest506 fillGeneratorData(CreateInfoRequest506Form frm)
        {
            IONRequest506 gen = new IONRequest506();

            // The document's file name without its extension becomes the generator's file id.
            gen.idFile = Path.GetFileNameWithoutExtension(frm.Document.filename);

            gen.StartDate = frm.startDate.Value;
            gen.EndDate = frm.endDate.Value;
            // Dates are always copied, but AddPeriod tells the generator whether to use them. It
            // is true when the service requires a period or the optional start picker is checked.
            gen.AddPeriod = frm.startDate.Required || frm.startDate.Checked;

            gen.PrKBK = frm.KBKCheckBox.Checked;

            gen.KPP = frm.kppTextBox.getValue();

            gen.RequestServiceCode = frm.requestType.getValue();

            gen.AnswerFormat = frm.responseType.getValue();

            // The payer defaults to the current organization. Any other index holds an ABN_ID
            // value, which is parsed as an int and looked up.
            CourierAbonent payer = CourierEngine.Instance.LocalOrganization;

            if (frm.npComboBox.SelectedIndex > 0)
            {
                int abnid = int.Parse((frm.npComboBox.SelectedItem as TextAndValueItem).value);
                payer = CourierAbonent.get<CourierAbonent>("ABN_ID=@param1", abnid);
            }

            CourierAbonent senderOrganization = CourierEngine.Instance.LocalOrganization;

            string spName = "";
            string spPhone = "";
            // The signer code is a fixed twelve zeros, and the position field receives the empty
            // spPhone string.
            string spCode = "000000000000";

            // Index 0 signs as the current organization's director. Other items are keys into the
            // Физлица reference; the entry's three name parts are joined and trimmed, and the name
            // stays empty if the entry is not found.
            if (frm.signerComboBox.SelectedIndex == 0)
            {
                spName = CourierAbonentNP.getDirectorFIO(CourierEngine.Instance.LocalOrganization);
            }
            else
            {
                CourierRefEntry r = CourierEngine.Instance.Reference.get(
                    (frm.signerComboBox.SelectedItem as TextAndValueItem).value, "Физлица");
                if (r != null)
                    spName = (r.Value.Trim() + " " + r.Val2.Trim() + " " + r.Val3.Trim()).Trim();
            }

            // A warrant is needed when the payer is not the current organization or
            // isAddOwnWarrantNeeded reports one for this signer. In that case signType is 2;
            // otherwise it is 1.
            bool warnNeeded = CourierAbonentNP.isAddOwnWarrantNeeded(CourierEngine.Instance.LocalOrganization, spName, "1");
            bool needOrg = (frm.npComboBox.SelectedIndex > 0) || warnNeeded;

            frm.IsWarrantNeeded = needOrg;


            gen.signerInfo = new AbonentInfo(spName, spCode, "");
            gen.signerInfo.signerExtraInfo = new AbonentInfo.SignerExtraInfo();
            gen.signerInfo.signerExtraInfo.position = spPhone;
            gen.signerInfo.signerExtraInfo.signType = needOrg ? 2 : 1;

            gen.senderInfo = senderOrganization.getAbonentInfo();

            gen.payerInfo = payer.getAbonentInfo();

            gen.TaxCode = frm.taxAgency.getValue();


            // KBK codes are taken only while the grid is enabled. The new-row placeholder and rows
            // with an empty first cell are skipped.
            if (frm.KBKList.Enabled)
            {
                foreach (DataGridViewRow row in frm.KBKList.Rows)
                {
                    if (row.IsNewRow)
                        continue;

                    string tmp = row.Cells[0].Value?.ToString();
                    if (!string.IsNullOrEmpty(tmp))
                        gen.KBKList.Add(tmp);
                }
            }

            return gen;
        }

        /// <summary>
        /// Re-applies the date Required rules once the form is visible, so they match the selection
        /// present at that point. With nothing selected, the fallback code 0 makes both dates
        /// optional.
        /// </summary>
        private void CreateInfoRequest5Form_Shown(object sender, EventArgs e)
        {
            if (DesignMode || CourierEngine.Instance == null)
                return;

            requestType_SelectedIndexChanged(requestType, null);
        }

        /// <summary>
        /// Codes 3, 4, 6, 8 and 9 require a period. Every other code, including the 0 used when
        /// nothing is selected, makes both dates optional; customCheck, AddPeriod and
        /// updateDescription then read this through Required.
        /// </summary>
        protected void requestType_SelectedIndexChanged(object sender, EventArgs e)
        {
            int serviceCode = int.Parse((requestType.SelectedItem as TextAndValueItem)?.value ?? "0");

            CourierDatePicker startD = startDate;
            CourierDatePicker endD = endDate;

            switch (serviceCode)
            {
                case 3:
                case 4:
                case 6:
                case 8:
                case 9:
                    startD.Required = endD.Required = true;
                    break;
                default:
                    startD.Required = endD.Required = false;
                    break;
            }

        }

        private void addPairButton_Click(object sender, EventArgs e)
        {
            // Opens a multi-select picker over the KBK reference. A null or empty selection adds
            // nothing, and the dialog is disposed in either case.
            using (ReferenceForm dialog = new ReferenceForm())
            {
                dialog.CategoryName = "KBK";
                List<CourierRefEntry> kbkList = dialog.showSelectMiltipleDialog();
                if (kbkList == null)
                    return;

                if (kbkList.Count == 0)
                    return;

                fillGrid(kbkList);
            }
        }

        /// <summary>
        /// Appends one row per entry, with the key in the first column and the text in the second,
        /// tinted by the color getKBKItemColor returns for that key.
        /// </summary>
        public virtual void fillGrid(List<CourierRefEntry> kbkList)
        {
            foreach (CourierRefEntry kbkEntry in kbkList)
            {
                int idx = KBKList.Rows.Add(new object[] { kbkEntry.Key, kbkEntry.Value });
                KBKList.Rows[idx].DefaultCellStyle.BackColor = ReferenceKBKPlugin.getKBKItemColor(kbkEntry.Key);
            }
        }

        public override bool edit(XmlNode node)
        {
            // With RememberLastContent on and an empty node, the node is refilled from a file in
            // formsStateDir named by the document type, code and version joined with underscores.
            // A missing or unreadable file is ignored.
            if (RememberLastContent && node.ChildNodes.Count == 0)
            {//We want to use content of the last save - if any
                try
                {
                    string filename = Document.docType + "_" + Document.Code + "_" + Document.version;
                    node.RemoveAll();
                    node.InnerXml = System.IO.File.ReadAllText(Path.Combine(formsStateDir, filename));
                    loadFromXML(node);
                }
                catch
                {
                    // Not critical
                }
            }
            else
                loadFromXML(node);

            // Rows loaded from XML are tinted the same way fillGrid tints newly picked rows.
            if (KBKList.Rows.Count > 0)
            {
                for (int k = 0; k < KBKList.Rows.Count; k++)
                {
                    KBKList.Rows[k].DefaultCellStyle.BackColor = ReferenceKBKPlugin.getKBKItemColor(KBKList.Rows[k].Cells[0].Value.ToString());
                }
            }

            // The node is written only on OK, and the return value tells the caller whether it was
            // written.
            ShowDialog();
            if (DialogResult == DialogResult.OK)
            {
                saveToXML(node);
                return true;
            }
            else
            {
                return false;
            }
        }

        private void removePairButton_Click(object sender, EventArgs e)
        {
            // Removes every selected row; the grid uses full-row selection.
            foreach (DataGridViewRow row in KBKList.SelectedRows)
                KBKList.Rows.Remove(row);
        }

        private void npComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            npChangePressed(sender);
        }

        protected virtual void npChangePressed(object sender)
        {
            CourierDBListComboBox combo = sender as CourierDBListComboBox;

            if (combo == null)
                return;

            // Index 0 is the current organization. For other items the code is the first
            // space-separated token of the item text, so a 10-character code marks a legal entity
            // and a 12-character one does not.
            if (combo.SelectedIndex == 0)
            {
                payerAbn = CourierEngine.Instance.LocalOrganization;
                IsSenderUL = payerAbn.code.Length == 10;
            }
            else
            {
                TextAndValueItem item = combo.SelectedItem as TextAndValueItem;
                string[] parts = item.text.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);

                payerAbn = CourierAbonent.get<CourierAbonent>("ABN_ID=@param1", item.value);

                IsSenderUL = parts[0].Length == 10;
            }

            // KPP is editable only for a legal-entity payer and never for index 4, which is code
            // 7.
            bool isKppEnable = IsSenderUL && !isMode0000() && requestType.SelectedIndex != 4;

            kppTextBox.Enabled = isKppEnable;

            // While the form is loading, the saved KPP is kept. Afterwards, choosing a payer
            // refills KPP from that payer's КПП property.
            if (IsFormLoading == false)
                kppTextBox.Text = payerAbn.getExtProperty("КПП");
        }

        protected override void onOKPressed()
        {
            // Sets Description from the current service and period.
            updateDescription();
        }

        /// <summary>
        /// Runs the checks in order and stops at the first failure, showing its message and
        /// returning false. The last check only asks the user, and a refusal there also returns
        /// false.
        /// </summary>
        protected override bool customCheck()
        {
            int serviceCode = int.Parse((requestType.SelectedItem as TextAndValueItem)?.value ?? "0");

            if (string.IsNullOrEmpty(responseType.Text))
            {
                GenericArmGUI.getInstance().showErrorMessage("Не выбран тип ответа!");
                return false;
            }

            // When the dates are optional, both ends must be checked or both left unchecked.
            if (!startDate.Required && (startDate.Checked != endDate.Checked))
            {
                GenericArmGUI.getInstance().showErrorMessage("Вы должны указать начало и конец периода или вообще не указывать период.");
                return false;
            }

            if (startDate.Enabled && endDate.Enabled && startDate.Value > endDate.Value)
            {
                GenericArmGUI.getInstance().showErrorMessage("Дата окончания периода не может быть меньше даты начала!");
                return false;
            }

            // Code 4 needs at least one KBK row or the all-KBK box checked.
            if ((serviceCode == 4) && (KBKList.Rows.Count == 0) && !KBKCheckBox.Checked)
            {
                GenericArmGUI.getInstance().showErrorMessage("Должен быть добавлен КБК либо выбран \"Запрос по всем КБК\"!");
                return false;
            }

            // A period that crosses New Year fails here even when start comes before end.
            if (startDate.Enabled && endDate.Enabled && (startDate.Value.Year != endDate.Value.Year))
            {
                GenericArmGUI.getInstance().showErrorMessage("Даты начала и окончания периода должны быть в рамках одного календарного года!");
                return false;
            }

            // Code 8 needs a single day, so start and end must give the same value.
            if (serviceCode == 8 && startDate.getValue() != endDate.getValue())
            {
                GenericArmGUI.getInstance().showErrorMessage("Даты начала и окончания периода должны совпадать!");
                return false;
            }

            // проверка, что НО верно указан
            if (!CourierEngine.isOneWindowMode() && !isMode0000() && requestType.SelectedIndex != 4)
            {
                // Confirms that the tax agency code exists as an active, unblocked НО, with the
                // same email-domain suffix rule as init2 when domain checking is on. This check is
                // skipped for index 4, which is code 7.
                string domain = CourierEngine.Instance.LocalOrganization.email;
                if (domain.IndexOf("@") > 0)
                    domain = domain.Substring(domain.IndexOf("@"));

                string checkDomain = " AND ABN_EMAIL LIKE @param2 ";

                if (!DefaultCreateDocPlugin.isCheckRcptByDomainNeeded())
                    checkDomain = "";

                List<Dictionary<string, Object>> recs = MelveLin.util.DBHelper.executeQuery(
                    "SELECT ABN_ID FROM ABONENTS WHERE ABN_TYPE='НО' AND ABN_DELETED=0 AND ABN_BLOCKED=0 "
                    + "AND ABN_CODE=@param1 " + checkDomain, taxAgency.getValue(), "%" + domain);

                if (recs.Count == 0)
                {
                    GenericArmGUI.getInstance().showErrorMessage("Не обнаружен НО с кодом "
                        + taxAgency.getValue() + " - возможно, он расположен в другом регионе или не существует!");
                    return false;
                }
            }

            // Если КПП начинается с не "правильного" кода НО - попросить подтвердить особо.
            // (при этом НО уже выбрана)
            if (requestType.SelectedIndex != 4
                && !isMode0000()
                && kppTextBox.Visible
                && !string.IsNullOrEmpty(kppTextBox.getValue())
                && !kppTextBox.getValue().StartsWith(taxAgency.getValue())
                && kppTextBox.Enabled
                )
            {
                // Asks for confirmation when an editable, visible KPP does not begin with the tax
                // agency code, e.g. KPP 770101001 with agency 7702. A refusal blocks acceptance.
                if (! MelveLin.GUI.GenericArmGUI.getInstance().showWarningDlg("КПП НП " + kppTextBox.getValue() + " не начинается с кода выбранного НО "+ taxAgency.getValue() +
                    "\r\nИногда это допустимо (например, при объединении инспекций), но обычно является ошибкой.\r\nИгнорировать предупреждение?",null)
                    )
                    return false;
            }

            return true;
        }

        public string getTargetTaxcode()
        {
            // isMode0000 returns false here, so this yields the picked tax agency code.
            return isMode0000() ? "0000" : taxAgency.getValue();
        }

        public void performKppUsing()
        {
            // When isMode0000 is false, taxAgency and responseType stay enabled and taxAgency must
            // be four digits. The 0000 branch clears that pattern and forces the first response
            // type.
            bool isMode0000 = this.isMode0000();

            responseType.Enabled = taxAgency.Enabled = !isMode0000;

            if (isMode0000)
            {
                taxAgency.CheckPattern = "";

                responseType.SelectedIndex = 0;

            }
            else
            {
                taxAgency.CheckPattern = "\\d{4}";
            }

            kppTextBox.Enabled = isKppEnable();
        }

        /// <summary>
        /// Recomputes payerAbn and IsSenderUL from npComboBox the way npChangePressed does, then
        /// returns whether KPP can be edited. Those fields change as a side effect.
        /// </summary>
        protected bool isKppEnable()
        {
            if (npComboBox != null)
            {
                if (npComboBox.SelectedIndex == 0)
                {
                    payerAbn = CourierEngine.Instance.LocalOrganization;
                    IsSenderUL = payerAbn.code.Length == 10;
                }
                else
                {
                    var item = npComboBox.SelectedItem as TextAndValueItem;
                    string[] parts = item.text.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);

                    payerAbn = CourierAbonent.get<CourierAbonent>("ABN_ID=@param1", item.value);

                    IsSenderUL = parts[0].Length == 10;
                }
            }

            bool isKppEnable = requestType.SelectedIndex != 4 && !isMode0000() && IsSenderUL;

            return isKppEnable;
        }

        private void courierCheckBox1_CheckedChanged(object sender, EventArgs e)
        {
            performKppUsing();
        }

        private void kppTextBox_DropDown(object sender, EventArgs e)
        {
            // Rebuilds the KPP suggestions each time the list opens, from the second child of
            // every route row in the payer's extended info. Empty texts are skipped, and rows that
            // throw while being read are passed over.
            kppTextBox.Items.Clear();

            if (payerAbn == null || payerAbn.getExtInfoXml() == null)
                return;

            XmlDocument doc = payerAbn.getExtInfoXml();
            XmlNodeList nodes = doc.SelectNodes("/extInfo/МаршрутыПредставления/Row");

            foreach (XmlNode node in nodes)
            {
                try
                {
                    string s = node.ChildNodes[1].InnerText ?? "";
                    if (String.IsNullOrEmpty(s))
                        continue;

                    kppTextBox.Items.Add(s);
                }
                catch
                { }
            }
        }

        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Opens this form's online help page through the engine's action command.
            CourierEngine.Instance.performAction("HELP ONLINE help_no5.htm");
        }

    }
}
