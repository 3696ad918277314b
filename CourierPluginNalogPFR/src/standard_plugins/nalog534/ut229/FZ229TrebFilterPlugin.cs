/*
 * Filter panel for demand documents that builds on the base filter panel. getSQLFilterExpression
 * starts from the base fragment and appends one condition per filled box or ticked date picker,
 * putting each value in the shared parameters collection under a named key. setFilterFromDoc
 * copies the selected document's headers into the boxes, and resetFilter clears them. Any edit in
 * the panel, including the base date and file-name controls wired in InitializeComponent, goes
 * through AnyEditBox_TextChanged, which may reload the document list. The two reference buttons
 * fill the sender and tax office boxes from the AGENCIES reference.
 */
using MelveLin.engine;
using MelveLin.GUI;
using MelveLin.VisualControls;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ut229
{
   /// <summary>
   /// Filter panel for tax demand documents; adds number, date, form code, sender and tax office
   /// conditions to the base filter's SQL fragment.
   /// </summary>
   [FilterPlugin]
    public class FZ229TrebFilterPlugin : Courier.NET.standard_plugins.DefaultFilterPlugin
    {
        #region _designer_
        private System.Windows.Forms.Label KNDLabel;
        private System.Windows.Forms.TextBox KNDEdit;
        private System.Windows.Forms.Label NumTrebLabel;
        private System.Windows.Forms.TextBox NumTrebEdit;
        private System.Windows.Forms.Label DateTrebLabel;
        private System.Windows.Forms.DateTimePicker DateTrebPicker;
        private System.Windows.Forms.DateTimePicker DateKvitPicker;
        private System.Windows.Forms.Label DateKvitLabel;
        private System.Windows.Forms.DateTimePicker DateSrokPicker;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button RefAgencyBtn;
        private System.Windows.Forms.TextBox IdOtprBox;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Button RefAgencyBtn2;
        private System.Windows.Forms.TextBox KodNOBox;
        private System.Windows.Forms.Label label6;

        #endregion

        public FZ229TrebFilterPlugin() :
            base()
        {
            // Must run first: the buttons given icons below are created here, so moving the icon
            // lines above this call would meet null fields.
            InitializeComponent();

            IconsCache icons = new IconsCache();
            // Both reference buttons take the same 16-pixel icon from one cache instance.
            RefAgencyBtn.Image = icons.getIcon("kaddressbook.png", 16); 
            RefAgencyBtn2.Image = icons.getIcon("kaddressbook.png", 16);
            // FileNameEdit belongs to the base panel; here it is set to match from the left of the
            // name.
            FileNameEdit.CurrentSearchType = FragmentTextBox.TextSearchTypes.FRAGMENT_LEFT;
        }

        /// <summary>Формирует фрагмент выражения sql (после where) для фильтрации документов</summary>
        /// <returns></returns>
        public override string getSQLFilterExpression()
        {
            // The base fragment may be empty, so each condition below adds " and " only when
            // something is already present; reordering the blocks keeps the result valid.
            string expr = base.getSQLFilterExpression();

            // идентификатор документа
            string num = NumTrebEdit.Text.Trim();
            // Trim means text made only of spaces adds no condition.
            if (!string.IsNullOrEmpty(num))
            {
                if (expr.Length > 1)
                    expr += " and ";
                // With an empty base fragment and " 77 " typed, expr becomes "[НомФайлДок] LIKE
                // @nomer" and nomer is "%77%"; with a base fragment, " and " goes between them.
                expr += "[НомФайлДок] LIKE @nomer";
                // Parameter names must stay unique per call: adding the same key twice to
                // parameters would clash or overwrite.
                parameters.Add("nomer", "%" + num + "%");
            }

            // Checked comes from the picker's own checkbox (ShowCheckBox is on and it starts
            // unticked), so the picked Value is ignored until the user ticks it.
            if (DateTrebPicker.Checked)
            {
                if (expr.Length > 1)
                    expr += " and ";
                // Dates are matched as text, so the column must hold dd.MM.yyyy strings; the
                // surrounding % lets a header with several comma-separated dates match any of
                // them.
                expr += "[ДатаФайлДок] LIKE @datatreb";
                // For 5 March 2024 the pattern is "%05.03.2024%"; ToString with an explicit format
                // keeps the day-month order fixed whatever the OS date settings are.
                parameters.Add("datatreb", "%" + DateTrebPicker.Value.ToString("dd.MM.yyyy") + "%");
            } // if

            if (DateKvitPicker.Checked)
            {
                if (expr.Length > 1)
                    expr += " and ";
                // Same text match on dd.MM.yyyy as the demand date, on the receipt date column.
                expr += "[ДатаКвит] LIKE @datakvit";
                parameters.Add("datakvit", "%" + DateKvitPicker.Value.ToString("dd.MM.yyyy") + "%");
            } // if

            if (DateSrokPicker.Checked)
            {
                if (expr.Length > 1)
                    expr += " and ";
                // Same text match on dd.MM.yyyy, on the execution deadline column.
                expr += "[СрокИсп] LIKE @srokisp";
                parameters.Add("srokisp", "%" + DateSrokPicker.Value.ToString("dd.MM.yyyy") + "%");
            } // if

            string knd = KNDEdit.Text.Trim();
            if (!string.IsNullOrEmpty(knd))
            {
                if (expr.Length > 1)
                    expr += " and ";
                // Substring match, so a partial form code such as "1184" matches every code that
                // contains it.
                expr += "[КНД_Док] LIKE @knd";
                parameters.Add("knd", "%" + knd + "%");
            } // if


            // Sender and tax office use exact equality, unlike the substring LIKE on number and
            // form code, so a partial code here matches nothing.
            string IdOtpr = IdOtprBox.Text.Trim();
            if (!string.IsNullOrEmpty(IdOtpr))
            {
                if (expr.Length > 1)
                    expr += " and ";
                // IdOtprBox has MaxLength 4, which limits what can be typed into it; a reference
                // pick sets Text in code.
                expr += "[ИдОтпр]=@idOtpr";
                parameters.Add("idOtpr", IdOtpr);
            } // if

            string kodNO = KodNOBox.Text.Trim();
            if (!string.IsNullOrEmpty(kodNO))
            {
                if (expr.Length > 1)
                    expr += " and ";
                // KodNOBox also has MaxLength 4; its value is compared with the ABN_CODE column.
                expr += "[ABN_CODE]=@kodNO";
                parameters.Add("kodNO", kodNO);
            } // if


            // Can be an empty string when neither the base panel nor any box here adds a
            // condition.
            return expr;
        } // getSQLFilterExpression

        protected override void resetFilter()
        {
            // The base controls are cleared first, then this panel's own boxes.
            base.resetFilter();
            
            // Each of these assignments can raise TextChanged and so trigger a reload when
            // auto-reload is on.
            NumTrebEdit.Text = "";
            // Setting Text to empty does not clear the Checked flag, so only Checked decides
            // whether a date condition is applied.
            DateTrebPicker.Text = "";
            DateKvitPicker.Text = "";
            DateSrokPicker.Text = "";
            KNDEdit.Text = "";
            IdOtprBox.Text = "";
            KodNOBox.Text = "";
            // Restores the begins-with search mode set in the constructor, which the base reset
            // may have changed.
            FileNameEdit.setSearchType(FragmentTextBox.TextSearchTypes.FRAGMENT_LEFT);

        } // resetFilter

        // Устанавливает значения фильтра по документу (для показа только документов с
        // идентификаторами, похожими на идентификатор выбранного документа)
        protected override void setFilterFromDoc()
        {
            // Returns quietly when nothing is selected, leaving the current filter unchanged.
            CourierDocument d = (CourierDocument)GenericArmGUI.getInstance().getSelectedDocument();
            // The selection is cast to CourierDocument before the null check.
            if (d == null)
                return;

            // Writes to the inner text box of the fragment control directly.
            FileNameEdit.textBox.Text = d.filename;
            // Each assignment raises its box's TextChanged, so with auto-reload on the list can
            // reload once per field filled here.
            NumTrebEdit.Text = d.getHeader("НомФайлДок");
            // Date headers can hold several comma-separated values; only the first is put in the
            // picker.
            DateTrebPicker.Text = d.getHeader("ДатаФайлДок").Split(',').First();
            DateKvitPicker.Text = d.getHeader("ДатаКвит").Split(',').First();
            DateSrokPicker.Text = d.getHeader("СрокИсп").Split(',').First();
            KNDEdit.Text = d.getHeader("КНД_Док");
            IdOtprBox.Text = d.getHeader("ИдОтпр");
            // The tax office box is filled from the sender code rather than a header, matching the
            // ABN_CODE column filtered above.
            KodNOBox.Text = d.sender.code;
        } // setFilterFromDoc

        #region UI_events


        /// <summary>
        /// Opens the AGENCIES reference; the chosen key goes into the sender code box.
        /// </summary>
        private void RefAgencyBtn_Click(object sender, EventArgs e)
        {
            // A null entry means the reference dialog gave no choice; the box is then left as it
            // was.
            CourierRefEntry re = (GenericArmGUI.getInstance() as CourierGUI).getReferenceEntry("AGENCIES");
            if (re!=null)
                IdOtprBox.Text = re.Key;
        }

        private void RefAgencyBtn2_Click(object sender, EventArgs e)
        {
            // Same AGENCIES reference as the other button, but the key goes into the tax office
            // box.
            CourierRefEntry re = (GenericArmGUI.getInstance() as CourierGUI).getReferenceEntry("AGENCIES");
            if (re != null)
                KodNOBox.Text = re.Key;
        }

        /// <summary>
        /// Every edit and picker is wired here, so with auto-reload on each keystroke reloads the
        /// list.
        /// </summary>
        private void AnyEditBox_TextChanged(object sender, EventArgs e)
        {
            // The setting is read on every event, so changing it takes effect on the next edit
            // without reopening the panel.
            if (CourierEngine.Instance.getBoolSetting("GUI", "AutoReloadFilters", true)) 
                reloadDocsList();
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Child components are released only when disposing is true; base.Dispose runs in both
            // cases.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.KNDLabel = new System.Windows.Forms.Label();
            this.KNDEdit = new System.Windows.Forms.TextBox();
            this.NumTrebLabel = new System.Windows.Forms.Label();
            this.NumTrebEdit = new System.Windows.Forms.TextBox();
            this.DateTrebLabel = new System.Windows.Forms.Label();
            this.DateTrebPicker = new System.Windows.Forms.DateTimePicker();
            this.DateKvitPicker = new System.Windows.Forms.DateTimePicker();
            this.DateKvitLabel = new System.Windows.Forms.Label();
            this.DateSrokPicker = new System.Windows.Forms.DateTimePicker();
            this.label5 = new System.Windows.Forms.Label();
            this.RefAgencyBtn = new System.Windows.Forms.Button();
            this.IdOtprBox = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.RefAgencyBtn2 = new System.Windows.Forms.Button();
            this.KodNOBox = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // searchButton
            // 
            this.searchButton.Location = new System.Drawing.Point(999, 38);
            // 
            // DescBox
            // 
            this.DescBox.Enabled = false;
            this.DescBox.Size = new System.Drawing.Size(670, 20);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 41);
            // 
            // dateFromPicker
            // 
            this.dateFromPicker.ValueChanged += new System.EventHandler(this.AnyEditBox_TextChanged);
            // 
            // dateToPicker
            // 
            this.dateToPicker.ValueChanged += new System.EventHandler(this.AnyEditBox_TextChanged);
            // 
            // predefinedPeriodsCB
            // 
            this.predefinedPeriodsCB.SelectedIndexChanged += new System.EventHandler(this.AnyEditBox_TextChanged);
            // 
            // FileNameEdit
            // 
            this.FileNameEdit.Size = new System.Drawing.Size(795, 28);
            this.FileNameEdit.TextBoxTextChanged += new System.EventHandler(this.AnyEditBox_TextChanged);
            // 
            // MenuBtn
            // 
            this.MenuBtn.Location = new System.Drawing.Point(1090, 38);
            // 
            // KNDLabel
            // 
            this.KNDLabel.AutoSize = true;
            this.KNDLabel.Location = new System.Drawing.Point(644, 70);
            this.KNDLabel.Name = "KNDLabel";
            this.KNDLabel.Size = new System.Drawing.Size(31, 13);
            this.KNDLabel.TabIndex = 16;
            this.KNDLabel.Text = "КНД";
            // 
            // KNDEdit
            // 
            this.KNDEdit.Location = new System.Drawing.Point(681, 66);
            this.KNDEdit.Name = "KNDEdit";
            this.KNDEdit.Size = new System.Drawing.Size(92, 20);
            this.KNDEdit.TabIndex = 17;
            this.KNDEdit.TextChanged += new System.EventHandler(this.AnyEditBox_TextChanged);
            // 
            // NumTrebLabel
            // 
            this.NumTrebLabel.AutoSize = true;
            this.NumTrebLabel.Location = new System.Drawing.Point(8, 69);
            this.NumTrebLabel.Name = "NumTrebLabel";
            this.NumTrebLabel.Size = new System.Drawing.Size(80, 13);
            this.NumTrebLabel.TabIndex = 18;
            this.NumTrebLabel.Text = "№ требования";
            // 
            // NumTrebEdit
            // 
            this.NumTrebEdit.Location = new System.Drawing.Point(94, 65);
            this.NumTrebEdit.Name = "NumTrebEdit";
            this.NumTrebEdit.Size = new System.Drawing.Size(95, 20);
            this.NumTrebEdit.TabIndex = 19;
            this.NumTrebEdit.TextChanged += new System.EventHandler(this.AnyEditBox_TextChanged);
            // 
            // DateTrebLabel
            // 
            this.DateTrebLabel.AutoSize = true;
            this.DateTrebLabel.Location = new System.Drawing.Point(475, 69);
            this.DateTrebLabel.Name = "DateTrebLabel";
            this.DateTrebLabel.Size = new System.Drawing.Size(62, 13);
            this.DateTrebLabel.TabIndex = 20;
            this.DateTrebLabel.Text = "Дата треб.";
            // 
            // DateTrebPicker
            // 
            this.DateTrebPicker.Checked = false;
            this.DateTrebPicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.DateTrebPicker.Location = new System.Drawing.Point(540, 66);
            this.DateTrebPicker.Name = "DateTrebPicker";
            this.DateTrebPicker.ShowCheckBox = true;
            this.DateTrebPicker.Size = new System.Drawing.Size(96, 20);
            this.DateTrebPicker.TabIndex = 21;
            this.DateTrebPicker.ValueChanged += new System.EventHandler(this.AnyEditBox_TextChanged);
            // 
            // DateKvitPicker
            // 
            this.DateKvitPicker.Checked = false;
            this.DateKvitPicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.DateKvitPicker.Location = new System.Drawing.Point(843, 65);
            this.DateKvitPicker.Name = "DateKvitPicker";
            this.DateKvitPicker.ShowCheckBox = true;
            this.DateKvitPicker.Size = new System.Drawing.Size(96, 20);
            this.DateKvitPicker.TabIndex = 23;
            this.DateKvitPicker.ValueChanged += new System.EventHandler(this.AnyEditBox_TextChanged);
            // 
            // DateKvitLabel
            // 
            this.DateKvitLabel.AutoSize = true;
            this.DateKvitLabel.Location = new System.Drawing.Point(777, 70);
            this.DateKvitLabel.Name = "DateKvitLabel";
            this.DateKvitLabel.Size = new System.Drawing.Size(62, 13);
            this.DateKvitLabel.TabIndex = 22;
            this.DateKvitLabel.Text = "Дата квит.";
            // 
            // DateSrokPicker
            // 
            this.DateSrokPicker.Checked = false;
            this.DateSrokPicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.DateSrokPicker.Location = new System.Drawing.Point(1020, 65);
            this.DateSrokPicker.Name = "DateSrokPicker";
            this.DateSrokPicker.ShowCheckBox = true;
            this.DateSrokPicker.Size = new System.Drawing.Size(96, 20);
            this.DateSrokPicker.TabIndex = 25;
            this.DateSrokPicker.ValueChanged += new System.EventHandler(this.AnyEditBox_TextChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(962, 70);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(56, 13);
            this.label5.TabIndex = 24;
            this.label5.Text = "Срок исп.";
            // 
            // RefAgencyBtn
            // 
            this.RefAgencyBtn.Location = new System.Drawing.Point(311, 64);
            this.RefAgencyBtn.Margin = new System.Windows.Forms.Padding(0);
            this.RefAgencyBtn.Name = "RefAgencyBtn";
            this.RefAgencyBtn.Size = new System.Drawing.Size(22, 22);
            this.RefAgencyBtn.TabIndex = 28;
            this.RefAgencyBtn.UseVisualStyleBackColor = true;
            this.RefAgencyBtn.Click += new System.EventHandler(this.RefAgencyBtn_Click);
            // 
            // IdOtprBox
            // 
            this.IdOtprBox.Location = new System.Drawing.Point(250, 65);
            this.IdOtprBox.MaxLength = 4;
            this.IdOtprBox.Name = "IdOtprBox";
            this.IdOtprBox.Size = new System.Drawing.Size(58, 20);
            this.IdOtprBox.TabIndex = 26;
            this.IdOtprBox.TextChanged += new System.EventHandler(this.AnyEditBox_TextChanged);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label9.Location = new System.Drawing.Point(195, 69);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(55, 13);
            this.label9.TabIndex = 27;
            this.label9.Text = "Код отпр.";
            // 
            // RefAgencyBtn2
            // 
            this.RefAgencyBtn2.Location = new System.Drawing.Point(450, 65);
            this.RefAgencyBtn2.Margin = new System.Windows.Forms.Padding(0);
            this.RefAgencyBtn2.Name = "RefAgencyBtn2";
            this.RefAgencyBtn2.Size = new System.Drawing.Size(22, 22);
            this.RefAgencyBtn2.TabIndex = 34;
            this.RefAgencyBtn2.UseVisualStyleBackColor = true;
            this.RefAgencyBtn2.Click += new System.EventHandler(this.RefAgencyBtn2_Click);
            // 
            // KodNOBox
            // 
            this.KodNOBox.Location = new System.Drawing.Point(389, 66);
            this.KodNOBox.MaxLength = 4;
            this.KodNOBox.Name = "KodNOBox";
            this.KodNOBox.Size = new System.Drawing.Size(58, 20);
            this.KodNOBox.TabIndex = 32;
            this.KodNOBox.TextChanged += new System.EventHandler(this.AnyEditBox_TextChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label6.Location = new System.Drawing.Point(342, 69);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(45, 13);
            this.label6.TabIndex = 33;
            this.label6.Text = "Код НО";
            // 
            // FZ229TrebFilterPlugin
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.RefAgencyBtn2);
            this.Controls.Add(this.KodNOBox);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.RefAgencyBtn);
            this.Controls.Add(this.IdOtprBox);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.DateSrokPicker);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.DateKvitPicker);
            this.Controls.Add(this.DateKvitLabel);
            this.Controls.Add(this.DateTrebPicker);
            this.Controls.Add(this.DateTrebLabel);
            this.Controls.Add(this.NumTrebEdit);
            this.Controls.Add(this.NumTrebLabel);
            this.Controls.Add(this.KNDEdit);
            this.Controls.Add(this.KNDLabel);
            this.Name = "FZ229TrebFilterPlugin";
            this.Size = new System.Drawing.Size(1121, 96);
            this.Controls.SetChildIndex(this.KNDLabel, 0);
            this.Controls.SetChildIndex(this.KNDEdit, 0);
            this.Controls.SetChildIndex(this.NumTrebLabel, 0);
            this.Controls.SetChildIndex(this.NumTrebEdit, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.dateFromPicker, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.dateToPicker, 0);
            this.Controls.SetChildIndex(this.predefinedPeriodsCB, 0);
            this.Controls.SetChildIndex(this.DescBox, 0);
            this.Controls.SetChildIndex(this.label4, 0);
            this.Controls.SetChildIndex(this.searchButton, 0);
            this.Controls.SetChildIndex(this.filenamelabel, 0);
            this.Controls.SetChildIndex(this.FileNameEdit, 0);
            this.Controls.SetChildIndex(this.MenuBtn, 0);
            this.Controls.SetChildIndex(this.DateTrebLabel, 0);
            this.Controls.SetChildIndex(this.DateTrebPicker, 0);
            this.Controls.SetChildIndex(this.DateKvitLabel, 0);
            this.Controls.SetChildIndex(this.DateKvitPicker, 0);
            this.Controls.SetChildIndex(this.label5, 0);
            this.Controls.SetChildIndex(this.DateSrokPicker, 0);
            this.Controls.SetChildIndex(this.label9, 0);
            this.Controls.SetChildIndex(this.IdOtprBox, 0);
            this.Controls.SetChildIndex(this.RefAgencyBtn, 0);
            this.Controls.SetChildIndex(this.label6, 0);
            this.Controls.SetChildIndex(this.KodNOBox, 0);
            this.Controls.SetChildIndex(this.RefAgencyBtn2, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
