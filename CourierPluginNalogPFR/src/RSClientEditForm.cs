/*
 * Provides the edit dialog for a respondent-type abonent, built on the shared abonent edit form.
 * edit stores the abonent and either shows the portal URL or loads the exchange-server list from
 * the database. It then runs the dialog modally. Typing the enterprise code, or picking a server,
 * rebuilds the read-only subject identifier from a prefix or the chosen server's identifier plus
 * the code. validateForm runs the base checks first, then the server, enterprise code, office code
 * and password checks. The routes grid checks each cell as it is edited and each row as a whole.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using System.Security.Permissions;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using Courier.NET;
using Courier.NET.DB;
using Courier.NET.VisualComponents;
using MelveLin.GUI;
using MelveLin.util;
using static MelveLin.GUI.CustomDialogBox;
using MelveLin.engine;
using System.Security.Cryptography.Pkcs;

using Courier.NET.engine;

namespace CourierPluginNalogPFR
{
	public class RSClientEditForm : EditAbonentForm
	{
		public CourierTextBox RSOGSCodeEdit;
		public CourierTextBox RSpasswordBox;
		public Label label1;
		public Label rosstatPwdLabel;
		private Label label2;
		/// <summary>
		/// Each item is a TextAndValueItem whose value is a server's subject identifier, and that
		/// value becomes the prefix of the respondent's identifier.
		/// </summary>
		private ComboBox udcBox;
		/// <summary>
		/// Sits at almost the same spot as udcBox, so only one of the two is shown: the label in
		/// portal mode, the list otherwise.
		/// </summary>
		private Label PortalURLLabel;
        public CourierCheckBox AutocheckMailBox;
        public System.Windows.Forms.Label RoutesTitleLabel;
        public Courier.NET.VisualComponents.CourierGridView RoutesList;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        public CourierCheckBox AccountRepresentativeBox;
        private System.ComponentModel.IContainer components = null;

		public RSClientEditForm()
			:base()
		{
            // Plugin loading builds the form without controls. Every handler here assumes
            // InitializeComponent has run.
            if (MelveLin.engine.GenericPluginsManager.pluginsLoadingInProgress) return;
            InitializeComponent();
			if (DesignMode) { return; }
		}

		/// <summary>
		/// The setter passes through to the base class, but the getter always returns the fixed
		/// type name.
		/// </summary>
		override public string AbnType {get { return "Респондент"; } set {base.AbnType = value; } }        

        //===================================================================================
		override public bool edit(CourierAbonent abn)
		{
            // Must be set before fillUDCBox runs, because fillUDCBox reads
            // Abonent.subjectIdentifier to preselect the matching server.
            Abonent = abn;

			// Portal mode shows the URL as plain text and disables the server list. That disabled
			// list is what lets validateForm skip the selection check.
			var http = CourierEngine.Instance.getBoolSetting("RSParams","HttpPortal",false);

			if(http){
				PortalURLLabel.Visible = true;
				PortalURLLabel.Text = CourierEngine.Instance.getSetting("RSParams","SOEDHTTPPortalURL").Trim();
				udcBox.Visible = udcBox.Enabled = false;
			}
			else { fillUDCBox(); }                  
            
			// Blocks until the dialog closes. Any result other than OK, including closing the
			// window, returns false.
			return ShowDialog() == DialogResult.OK;
		}     
		//======================================================================================
		private void RSOKPOBox_TextChanged(object sender, EventArgs e)
		{
		   // When bad enterprise codes are allowed, the text is never marked red. Otherwise red
		   // means the lenient check returned a message.
		   if(((GenericArmEngine)Engine).getBoolSetting("RSParams","AllowBadOKPO",false)){
		    	codeTextBox.ForeColor = Color.Black;
		   }
		   else {
				// checkOKPOLessStrict returns null or empty for an acceptable code and a message
				// text otherwise. The same convention is relied on in validateForm and the grid
				// check.
				codeTextBox.ForeColor = String.IsNullOrEmpty(
					TaxHelper.checkOKPOLessStrict(codeTextBox.Text)
						) ? Color.Black : Color.Red;}        

			// The identifier depends on the code, so it is rebuilt on every keystroke.
			setRSSubjIdentifier();
		}
        //=====================================================
        private void setRSSubjIdentifier()
        {
            // The empty catch means any failure, such as Engine not being a GenericArmEngine,
            // leaves the identifier text as it was instead of surfacing an error while typing.
            try
            {
                var http = CourierEngine.Instance.getBoolSetting("RSParams","HttpPortal",false);

				if(http)
				{
					// The RSParams prefix falls back to the UDC prefix, which in turn falls back
					// to "NWUDC". With prefix "NWUDC" and code "12345678", the identifier becomes
					// "NWUDC.12345678".
					var prefix = ((GenericArmEngine)Engine).getSetting("RSParams","Prefix",((GenericArmEngine)Engine).getSetting("UDC","Prefix","NWUDC"));
					// Trim acts on the joined string, so only outer whitespace is dropped. An
					// empty code still yields a trailing dot, e.g. "NWUDC.".
					identifierTextBox.Text = (prefix + "." + codeTextBox.Text).Trim();
				}
				else
				{
					// With no server selected, the identifier falls back to the same "NWUDC."
					// form.
					var item = udcBox.SelectedItem as TextAndValueItem;

					// With a server whose identifier is "ABC" and code "123", the result is
					// "ABC.123".
					if (item != null) { identifierTextBox.Text = (item.value + "." + codeTextBox.Text).Trim(); }
					else{ identifierTextBox.Text = ("NWUDC." + codeTextBox.Text).Trim();}
				}
            }
            catch { }
        }
        //=====================================
        protected void fillUDCBox()
        {
            // Cleared first so that repeated edit calls on the same form do not duplicate the
            // entries.
            udcBox.Items.Clear();

            // Only servers that are neither deleted nor blocked are offered, ordered by code.
            List<CourierAbonent> udcs = AGenericDBRecord.getAll<CourierAbonent>("ABN_TYPE='Сервер CSCP' AND ABN_DELETED=0 AND ABN_BLOCKED=0 ", "ABN_CODE");
            
                foreach (CourierAbonent udc in udcs)
                {
                    // The shown text is "identifier - name", while only the identifier is kept as
                    // the value.
                    udcBox.Items.Add(new TextAndValueItem(udc.subjectIdentifier + " - " + udc.Name, udc.subjectIdentifier));

                    try
                    {
                        // The saved identifier selects its server when it starts with that
                        // server's identifier plus a dot, ignoring case. When several servers
                        // match, the last one wins. A null identifier throws and is swallowed.
                        if (Abonent != null && Abonent.subjectIdentifier.ToUpper().StartsWith(udc.subjectIdentifier.ToUpper() + ".")) udcBox.SelectedIndex = udcBox.Items.Count - 1;
                    }
                    catch { }
                }
          
        }

        /// <summary>
        /// SelectionChangeCommitted fires only on a user choice, not when fillUDCBox sets
        /// SelectedIndex in code, so preselecting a server does not rewrite a saved identifier.
        /// </summary>
        private void udcBox_SelectionChangeCommitted(object sender, EventArgs e)
        {

                setRSSubjIdentifier();

        }
        //=====================================
        override protected bool validateForm()
		{
			// A failed base check returns before any of the dialogs below are shown.
			if (!base.validateForm()) { return false; }
			// The server list is disabled in portal mode, so an empty selection only counts as an
			// error when it is enabled.
			if (udcBox.SelectedIndex < 0 && udcBox.Enabled)
			{
				GenericArmGUI.getInstance().showErrorMessage("Пожалуйста, выберите Сервер CSCP Вашего спецоператора!\r\nЕсли список пуст, обновите АРМ. Если список Серверов CSCP все равно будет пуст, обратитесь в Центр поддержки клиентов.");
				return false;
			}
			// стержневые параметры
			string msg = "", txt;
			var IKperson = codeTextBox.Text;

			//теперь проверяем ОКПО
			txt =  TaxHelper.checkOKPOLessStrict(IKperson);
			// Stays false, so an enterprise code error that is not overridden is shown together
			// with the other errors and the form fails validation.
			bool nonWindown = false;
			// An empty result means the code passed the lenient check, and no warning or error
			// follows.
			if (!string.IsNullOrEmpty(txt))
			{
				// The override applies only when AllowBadOKPO is set and the user confirms the
				// warning. Otherwise the error is added to the message.
				if(((GenericArmEngine)Engine).getBoolSetting("RSParams","AllowBadOKPO",false)
					&& IKperson != null 

					&& GenericArmGUI.getInstance().showWarningDlg("Обнаружена ошибка в ОКПО: " + txt + "\r\nВ некоторых редких случаях клиентам ДЕЙСТВИТЕЛЬНО присвоены ОКПО, не соответствующие требованиям. Тщательно сверьте ОКПО и нажмите OK, если уверены в его корректности.",null))
				{}
				else
				{
					msg += "Ошибка в ОКПО: " + txt + "\r\n";
					nonWindown = false;
				}
			}

			// The office code and password checks still run after an enterprise code error, and
			// their errors are collected into the same message.
			if (!RSOGSCodeEdit.check(out txt)) { msg += "Ошибка в Коде ТОГС: " + txt + "\r\n"; }
			// Each failing check adds its own line. With a bad office code and a bad password,
			// both lines appear in one error box.
			if (!RSpasswordBox.check(out txt)) { msg += "Ошибка в Пароле: " + txt + "\r\n"; }

			// Any collected text fails the form, even when the enterprise code itself was accepted
			// through the override.
			if (msg != "") {
                if(!nonWindown) GenericArmGUI.getInstance().showErrorMessage(msg);
                return false;
            }
			return true;
		}
        //=========================================================================
        private void RoutesList_CellValidating(object sender, System.Windows.Forms.DataGridViewCellValidatingEventArgs e)
        {
            // Column 0 holds a territorial office code and must match two digits, a hyphen and two
            // digits, e.g. "45-12"; column 1 holds an enterprise code. An empty cell passes here
            // so that a blank row can still be left; RowValidating rejects half-filled rows.
            if (e.ColumnIndex == 0)
            {
                // FormattedValue is the text as typed, checked before it is committed to the cell.
                // "45-12" passes, while "4512" or "45-123" are rejected.
                var near = e.FormattedValue.ToString();

                if (near == "") return;

                if (!Regex.Match(near, @"^\d{2}-\d{2}$").Success)
                {
                    System.Windows.Forms.MessageBox.Show("Введенный код ТОГС " + near + " не соответствует формату.", "Ошибка ввода", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);

                    // Cancelling keeps the user in the cell until the value matches or is cleared.
                    e.Cancel = true;
                }

            }
            else if (e.ColumnIndex == 1)
            {
                var oneOkpo = e.FormattedValue.ToString();

                if (oneOkpo == "") return;

                // Uses the same lenient check as the main code field but has no AllowBadOKPO
                // override, so a failing code is always rejected in the grid.
                var txt = TaxHelper.checkOKPOLessStrict(oneOkpo);
                if (!string.IsNullOrEmpty(txt))
                {
                    System.Windows.Forms.MessageBox.Show("Введенный ОКПО " + oneOkpo + " не соответствует формату: " + txt, "Ошибка ввода", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);

                    e.Cancel = true;
                }
            }
        }
        //=========================================================================
        private void RoutesList_RowValidating(object sender, System.Windows.Forms.DataGridViewCellCancelEventArgs e)
        {
            var tbl = sender as System.Windows.Forms.DataGridView;

            // A negative row index, or a sender that is not a DataGridView, leaves validation
            // untouched.
            if (tbl == null || e.RowIndex < 0) return;

            // Reads committed Value rather than formatted text. A non-string value becomes null
            // and so counts as empty.
            var nearTOGS = tbl[0, e.RowIndex].Value as string;
            var okpoPred = tbl[1, e.RowIndex].Value as string;

            // A row with both cells empty is accepted so that the new-row placeholder and cleared
            // rows do not block leaving the grid. A row with only one cell filled is rejected
            // below.
            if (string.IsNullOrEmpty(nearTOGS) && string.IsNullOrEmpty(okpoPred))
            {
                e.Cancel = false;
                return;
            }
            
            // The office code is checked before the enterprise code, so a row missing both parts
            // of its data reports only the office code.
            if (string.IsNullOrEmpty(nearTOGS))
            {
                System.Windows.Forms.MessageBox.Show("ТОГС не может быть пустым", "Ошибка ввода маршрута", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);

                e.Cancel = true;
                return;
            }

            if (string.IsNullOrEmpty(okpoPred))
            {
                System.Windows.Forms.MessageBox.Show("ОКПО не может быть пустым", "Ошибка ввода маршрута", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);

                e.Cancel = true;
            }
        }
        //=========================================================================
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Adds the respondent controls to the base form's main tab and hides the e-mail and type
        /// fields. It also limits the code box to 14 characters, makes the identifier read-only and
        /// hooks the code, server and grid handlers defined above.
        /// </summary>
        private void InitializeComponent()
        {
            this.RSOGSCodeEdit = new Courier.NET.VisualComponents.CourierTextBox();
            this.RSpasswordBox = new Courier.NET.VisualComponents.CourierTextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.rosstatPwdLabel = new System.Windows.Forms.Label();
            this.udcBox = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.PortalURLLabel = new System.Windows.Forms.Label();
            this.AutocheckMailBox = new Courier.NET.VisualComponents.CourierCheckBox();
            this.RoutesTitleLabel = new System.Windows.Forms.Label();
            this.RoutesList = new Courier.NET.VisualComponents.CourierGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AccountRepresentativeBox = new Courier.NET.VisualComponents.CourierCheckBox();
            this.tabPageMain.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.certs.SuspendLayout();
            this.tabPageUsers.SuspendLayout();
            this.tabPageSubAbonents.SuspendLayout();
            this.panelSubAbn.SuspendLayout();
            this.tabPageExtra.SuspendLayout();
            this.panelUsers.SuspendLayout();
            this.AdditionalTabControl.SuspendLayout();
            this.panelCerts.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.RoutesList)).BeginInit();
            this.SuspendLayout();
            // 
            // tabPageMain
            // 
            this.tabPageMain.Controls.Add(this.AccountRepresentativeBox);
            this.tabPageMain.Controls.Add(this.RoutesTitleLabel);
            this.tabPageMain.Controls.Add(this.RoutesList);
            this.tabPageMain.Controls.Add(this.AutocheckMailBox);
            this.tabPageMain.Controls.Add(this.PortalURLLabel);
            this.tabPageMain.Controls.Add(this.label2);
            this.tabPageMain.Controls.Add(this.udcBox);
            this.tabPageMain.Controls.Add(this.label1);
            this.tabPageMain.Controls.Add(this.rosstatPwdLabel);
            this.tabPageMain.Controls.Add(this.RSOGSCodeEdit);
            this.tabPageMain.Controls.Add(this.RSpasswordBox);
            this.tabPageMain.ForeColor = System.Drawing.Color.Black;
            this.tabPageMain.Size = new System.Drawing.Size(501, 370);
            this.tabPageMain.Controls.SetChildIndex(this.AbnCardLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.AbnCardTextEdit, 0);
            this.tabPageMain.Controls.SetChildIndex(this.AbnNameLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.CodeLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.subjIdLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.nameTextBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.codeTextBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.identifierTextBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.emailTextBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.EmailLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.typeLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.typeComboBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.nameErrorLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.codeErrorLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.emailErrorLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.blockedCheckBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.RSpasswordBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.RSOGSCodeEdit, 0);
            this.tabPageMain.Controls.SetChildIndex(this.rosstatPwdLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.label1, 0);
            this.tabPageMain.Controls.SetChildIndex(this.udcBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.label2, 0);
            this.tabPageMain.Controls.SetChildIndex(this.PortalURLLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.AutocheckMailBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.RoutesList, 0);
            this.tabPageMain.Controls.SetChildIndex(this.RoutesTitleLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.AccountRepresentativeBox, 0);
            // 
            // tabControl1
            // 
            this.tabControl1.ForeColor = System.Drawing.Color.Black;
            this.tabControl1.Size = new System.Drawing.Size(509, 396);
            // 
            // blockedCheckBox
            // 
            this.blockedCheckBox.ForeColor = System.Drawing.Color.Black;
            this.blockedCheckBox.Location = new System.Drawing.Point(85, 255);
            // 
            // emailErrorLabel
            // 
            this.emailErrorLabel.Location = new System.Drawing.Point(146, 232);
            // 
            // typeComboBox
            // 
            this.typeComboBox.ForeColor = System.Drawing.Color.Black;
            this.typeComboBox.Visible = false;
            // 
            // typeLabel
            // 
            this.typeLabel.ForeColor = System.Drawing.Color.Black;
            this.typeLabel.Visible = false;
            // 
            // EmailLabel
            // 
            this.EmailLabel.ForeColor = System.Drawing.Color.Black;
            this.EmailLabel.Location = new System.Drawing.Point(82, 232);
            this.EmailLabel.Visible = false;
            // 
            // emailTextBox
            // 
            this.emailTextBox.ForeColor = System.Drawing.Color.Black;
            this.emailTextBox.Location = new System.Drawing.Point(168, 229);
            this.emailTextBox.Visible = false;
            // 
            // codeTextBox
            // 
            this.codeTextBox.ForeColor = System.Drawing.Color.Black;
            this.codeTextBox.MaxLength = 14;
            this.codeTextBox.TextChanged += new System.EventHandler(this.RSOKPOBox_TextChanged);
            // 
            // nameTextBox
            // 
            this.nameTextBox.ForeColor = System.Drawing.Color.Black;
            // 
            // CodeLabel
            // 
            this.CodeLabel.ForeColor = System.Drawing.Color.Black;
            this.CodeLabel.Size = new System.Drawing.Size(41, 13);
            this.CodeLabel.Text = "ОКПО:";
            // 
            // AbnNameLabel
            // 
            this.AbnNameLabel.ForeColor = System.Drawing.Color.Black;
            // 
            // okButton
            // 
            this.okButton.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(1)))));
            this.okButton.UseCompatibleTextRendering = true;
            // 
            // cancelButton
            // 
            this.cancelButton.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(1)))));
            this.cancelButton.UseCompatibleTextRendering = true;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Black;
            this.panel1.ForeColor = System.Drawing.Color.Black;
            this.panel1.Location = new System.Drawing.Point(0, 396);
            // 
            // certs
            // 
            this.certs.ForeColor = System.Drawing.Color.Black;
            // 
            // deleteCertButton
            // 
            this.deleteCertButton.ForeColor = System.Drawing.Color.Black;
            // 
            // addCertButton
            // 
            this.addCertButton.ForeColor = System.Drawing.Color.Black;
            // 
            // certListView
            // 
            this.certListView.ForeColor = System.Drawing.Color.Black;
            // 
            // identifierTextBox
            // 
            this.identifierTextBox.ForeColor = System.Drawing.Color.Black;
            this.identifierTextBox.ReadOnly = true;
            // 
            // subjIdLabel
            // 
            this.subjIdLabel.ForeColor = System.Drawing.Color.Black;
            // 
            // addCertOtherBtn
            // 
            this.addCertOtherBtn.ForeColor = System.Drawing.Color.Black;
            // 
            // addCertMyBtn
            // 
            this.addCertMyBtn.ForeColor = System.Drawing.Color.Black;
            // 
            // tabPageUsers
            // 
            this.tabPageUsers.ForeColor = System.Drawing.Color.Black;
            // 
            // usersListView
            // 
            this.usersListView.ForeColor = System.Drawing.Color.Black;
            // 
            // addOldUserButton
            // 
            this.addOldUserButton.ForeColor = System.Drawing.Color.Black;
            // 
            // addUserButton
            // 
            this.addUserButton.ForeColor = System.Drawing.Color.Black;
            // 
            // deleteUserButton
            // 
            this.deleteUserButton.ForeColor = System.Drawing.Color.Black;
            // 
            // editUserButton
            // 
            this.editUserButton.ForeColor = System.Drawing.Color.Black;
            // 
            // tabPageSubAbonents
            // 
            this.tabPageSubAbonents.ForeColor = System.Drawing.Color.Black;
            // 
            // abonentsListView
            // 
            this.abonentsListView.ForeColor = System.Drawing.Color.Black;
            // 
            // panelSubAbn
            // 
            this.panelSubAbn.ForeColor = System.Drawing.Color.Black;
            // 
            // addAbonentButton
            // 
            this.addAbonentButton.ForeColor = System.Drawing.Color.Black;
            // 
            // deleteAbonentButton
            // 
            this.deleteAbonentButton.ForeColor = System.Drawing.Color.Black;
            // 
            // tabPageExtra
            // 
            this.tabPageExtra.ForeColor = System.Drawing.Color.Black;
            // 
            // panelUsers
            // 
            this.panelUsers.ForeColor = System.Drawing.Color.Black;
            // 
            // AdditionalTabControl
            // 
            this.AdditionalTabControl.ForeColor = System.Drawing.Color.Black;
            // 
            // panelCerts
            // 
            this.panelCerts.ForeColor = System.Drawing.Color.Black;
            // 
            // AbnCardTextEdit
            // 
            this.AbnCardTextEdit.ForeColor = System.Drawing.Color.Black;
            this.AbnCardTextEdit.Location = new System.Drawing.Point(338, 71);
            this.AbnCardTextEdit.Size = new System.Drawing.Size(151, 20);
            this.AbnCardTextEdit.Visible = true;
            // 
            // AbnCardLabel
            // 
            this.AbnCardLabel.ForeColor = System.Drawing.Color.Black;
            this.AbnCardLabel.Location = new System.Drawing.Point(298, 74);
            this.AbnCardLabel.Visible = true;
            // 
            // editCurrUserBtn
            // 
            this.editCurrUserBtn.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(1)))));
            this.editCurrUserBtn.UseCompatibleTextRendering = true;
            // 
            // RSOGSCodeEdit
            // 
            this.RSOGSCodeEdit.BackColor = System.Drawing.Color.White;
            this.RSOGSCodeEdit.CheckPattern = "";
            this.RSOGSCodeEdit.DefaultProperty = null;
            this.RSOGSCodeEdit.Description = "Код Территориального Органа";
            this.RSOGSCodeEdit.DontCheckEmpty = false;
            this.RSOGSCodeEdit.ExternalXMLField = null;
            this.RSOGSCodeEdit.ExternalXMLWriteEmpty = false;
            this.RSOGSCodeEdit.ForeColor = System.Drawing.Color.Black;
            this.RSOGSCodeEdit.form = null;
            this.RSOGSCodeEdit.IsDocHeader = false;
            this.RSOGSCodeEdit.IsExternalXMLAttr = false;
            this.RSOGSCodeEdit.Location = new System.Drawing.Point(168, 71);
            this.RSOGSCodeEdit.MaxLength = 30;
            this.RSOGSCodeEdit.Name = "RSOGSCodeEdit";
            this.RSOGSCodeEdit.Required = true;
            this.RSOGSCodeEdit.Size = new System.Drawing.Size(112, 20);
            this.RSOGSCodeEdit.TabIndex = 59;
            this.RSOGSCodeEdit.ToolTipText = "Идентификатор органа ФСГС";
            this.RSOGSCodeEdit.TrimTextValue = false;
            this.RSOGSCodeEdit.XmlTagName = "РосстатКодОГС";
            // 
            // RSpasswordBox
            // 
            this.RSpasswordBox.BackColor = System.Drawing.Color.White;
            this.RSpasswordBox.CheckPattern = null;
            this.RSpasswordBox.DefaultProperty = null;
            this.RSpasswordBox.Description = "Пароль на портале для сдачи отчетности в Росстат";
            this.RSpasswordBox.DontCheckEmpty = false;
            this.RSpasswordBox.ExternalXMLField = null;
            this.RSpasswordBox.ExternalXMLWriteEmpty = false;
            this.RSpasswordBox.ForeColor = System.Drawing.Color.Black;
            this.RSpasswordBox.form = null;
            this.RSpasswordBox.IsDocHeader = false;
            this.RSpasswordBox.IsExternalXMLAttr = false;
            this.RSpasswordBox.Location = new System.Drawing.Point(167, 126);
            this.RSpasswordBox.Name = "RSpasswordBox";
            this.RSpasswordBox.PasswordChar = '*';
            this.RSpasswordBox.Required = true;
            this.RSpasswordBox.Size = new System.Drawing.Size(112, 20);
            this.RSpasswordBox.TabIndex = 58;
            this.RSpasswordBox.ToolTipText = "Пароль на сервере обмена";
            this.RSpasswordBox.TrimTextValue = false;
            this.RSpasswordBox.XmlTagName = "ПарольРосстат";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(77, 74);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(60, 13);
            this.label1.TabIndex = 62;
            this.label1.Text = "Код ТОГС:";
            // 
            // rosstatPwdLabel
            // 
            this.rosstatPwdLabel.AutoSize = true;
            this.rosstatPwdLabel.Location = new System.Drawing.Point(53, 129);
            this.rosstatPwdLabel.Name = "rosstatPwdLabel";
            this.rosstatPwdLabel.Size = new System.Drawing.Size(108, 13);
            this.rosstatPwdLabel.TabIndex = 61;
            this.rosstatPwdLabel.Text = "Пароль на сервере:";
            // 
            // udcBox
            // 
            this.udcBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.udcBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.udcBox.FormattingEnabled = true;
            this.udcBox.Location = new System.Drawing.Point(168, 99);
            this.udcBox.Name = "udcBox";
            this.udcBox.Size = new System.Drawing.Size(322, 21);
            this.udcBox.TabIndex = 63;
            this.udcBox.SelectionChangeCommitted += new System.EventHandler(this.udcBox_SelectionChangeCommitted);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(52, 102);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(88, 13);
            this.label2.TabIndex = 64;
            this.label2.Text = "Сервер обмена:";
            // 
            // PortalURLLabel
            // 
            this.PortalURLLabel.AutoSize = true;
            this.PortalURLLabel.Location = new System.Drawing.Point(168, 104);
            this.PortalURLLabel.Name = "PortalURLLabel";
            this.PortalURLLabel.Size = new System.Drawing.Size(38, 13);
            this.PortalURLLabel.TabIndex = 65;
            this.PortalURLLabel.Text = "http://";
            this.PortalURLLabel.Visible = false;
            // 
            // AutocheckMailBox
            // 
            this.AutocheckMailBox.AutoSize = true;
            this.AutocheckMailBox.Checked = true;
            this.AutocheckMailBox.CheckPattern = null;
            this.AutocheckMailBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.AutocheckMailBox.Description = "Сняв флажок, Вы можете отключить этот аккаунт ри автоматической проверке состояния " +
    "почтового ящика либо при выборе опции обмена по всем учетным записям";
            this.AutocheckMailBox.DontCheckEmpty = false;
            this.AutocheckMailBox.ExternalXMLField = null;
            this.AutocheckMailBox.ExternalXMLWriteEmpty = false;
            this.AutocheckMailBox.form = null;
            this.AutocheckMailBox.IsDocHeader = false;
            this.AutocheckMailBox.IsExternalXMLAttr = false;
            this.AutocheckMailBox.Location = new System.Drawing.Point(49, 180);
            this.AutocheckMailBox.Name = "AutocheckMailBox";
            this.AutocheckMailBox.Required = false;
            this.AutocheckMailBox.Size = new System.Drawing.Size(402, 17);
            this.AutocheckMailBox.TabIndex = 66;
            this.AutocheckMailBox.Text = "Этот аккаунт активен при обмене по всем ящикам и автопроверке почты";
            this.AutocheckMailBox.ToolTipText = null;
            this.AutocheckMailBox.UseVisualStyleBackColor = true;
            this.AutocheckMailBox.XmlTagName = "AutoCheckMail";
            // 
            // RoutesTitleLabel
            // 
            this.RoutesTitleLabel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.RoutesTitleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.RoutesTitleLabel.ForeColor = System.Drawing.Color.CornflowerBlue;
            this.RoutesTitleLabel.Location = new System.Drawing.Point(3, 216);
            this.RoutesTitleLabel.Name = "RoutesTitleLabel";
            this.RoutesTitleLabel.Size = new System.Drawing.Size(495, 13);
            this.RoutesTitleLabel.TabIndex = 68;
            this.RoutesTitleLabel.Text = "Маршруты представления";
            // 
            // RoutesList
            // 
            this.RoutesList.CheckPattern = null;
            this.RoutesList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.RoutesList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2});
            this.RoutesList.Description = null;
            this.RoutesList.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.RoutesList.DontCheckEmpty = false;
            this.RoutesList.ExternalColumnAttrs = null;
            this.RoutesList.ExternalXMLField = null;
            this.RoutesList.ExternalXMLWriteEmpty = false;
            this.RoutesList.form = null;
            this.RoutesList.GridControls = null;
            this.RoutesList.IsDocHeader = false;
            this.RoutesList.Location = new System.Drawing.Point(3, 229);
            this.RoutesList.Name = "RoutesList";
            this.RoutesList.RefCategory = null;
            this.RoutesList.RefColumns = null;
            this.RoutesList.Required = false;
            this.RoutesList.Size = new System.Drawing.Size(495, 138);
            this.RoutesList.TabIndex = 67;
            this.RoutesList.ToolTipText = null;
            this.RoutesList.TotalNumField = null;
            this.RoutesList.TrimTextValue = false;
            this.RoutesList.XmlTagName = "МаршрутыПредставления";
            this.RoutesList.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.RoutesList_CellValidating);
            this.RoutesList.RowValidating += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.RoutesList_RowValidating);
            // 
            // Column1
            // 
            this.Column1.HeaderText = "ТОГС";
            this.Column1.Name = "Column1";
            this.Column1.Width = 180;
            // 
            // Column2
            // 
            this.Column2.HeaderText = "ОКПО";
            this.Column2.Name = "Column2";
            this.Column2.Width = 200;
            // 
            // AccountRepresentativeBox
            // 
            this.AccountRepresentativeBox.AutoSize = true;
            this.AccountRepresentativeBox.CheckPattern = null;
            this.AccountRepresentativeBox.Description = "Отключение проверки ОКПО";
            this.AccountRepresentativeBox.DontCheckEmpty = false;
            this.AccountRepresentativeBox.ExternalXMLField = null;
            this.AccountRepresentativeBox.ExternalXMLWriteEmpty = false;
            this.AccountRepresentativeBox.form = null;
            this.AccountRepresentativeBox.IsDocHeader = false;
            this.AccountRepresentativeBox.IsExternalXMLAttr = false;
            this.AccountRepresentativeBox.Location = new System.Drawing.Point(49, 157);
            this.AccountRepresentativeBox.Name = "AccountRepresentativeBox";
            this.AccountRepresentativeBox.Required = false;
            this.AccountRepresentativeBox.Size = new System.Drawing.Size(245, 17);
            this.AccountRepresentativeBox.TabIndex = 69;
            this.AccountRepresentativeBox.Text = "Режим работы с подразделениями или УП";
            this.AccountRepresentativeBox.ToolTipText = null;
            this.AccountRepresentativeBox.UseVisualStyleBackColor = true;
            this.AccountRepresentativeBox.XmlTagName = "РежимУП";
            // 
            // RSClientEditForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(509, 446);
            this.Name = "RSClientEditForm";
            this.Text = "Данные клиента Росстата";
            this.Controls.SetChildIndex(this.panel1, 0);
            this.Controls.SetChildIndex(this.tabControl1, 0);
            this.tabPageMain.ResumeLayout(false);
            this.tabPageMain.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.certs.ResumeLayout(false);
            this.certs.PerformLayout();
            this.tabPageUsers.ResumeLayout(false);
            this.tabPageSubAbonents.ResumeLayout(false);
            this.panelSubAbn.ResumeLayout(false);
            this.tabPageExtra.ResumeLayout(false);
            this.panelUsers.ResumeLayout(false);
            this.AdditionalTabControl.ResumeLayout(false);
            this.panelCerts.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.RoutesList)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
