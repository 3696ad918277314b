/*
 * Extends the base abonent edit form for the fund recipient with a group of clickable links to the
 * fund's web services. The constructor builds the controls, fills each link label with a service
 * address from the plugin's utility classes, and each click handler opens an address through
 * GenericArmEngine.viewInShell. The Form 4 and RLN addresses are read once and cached in fields.
 * The ELN, OKVED and SEDO addresses are fetched again on every click and opened with "?wsdl"
 * appended.
 */
using System;
using Courier;
using MelveLin.engine;

namespace CourierPluginNalogPFR {
    /// <summary>
    /// Edit form for the fund recipient; adds a group of links to the fund's web services on top of
    /// the base abonent form.
    /// </summary>
    public class FSSEditForm : Courier.NET.EditAbonentForm {
        /// <summary>
        /// Required box whose text maps to the XML tag FSSSite and is capped at 64 characters; its
        /// designer description calls it the Form 4 portal address.
        /// </summary>
        private Courier.NET.VisualComponents.CourierTextBox fssRegNumBox;
        private System.Windows.Forms.Label label2;
        /// <summary>
        /// Disabled and hidden box mapped to the tag FSSSite1, placed at the same point as
        /// codeTextBox; label3 is hidden the same way.
        /// </summary>
        private Courier.NET.VisualComponents.CourierTextBox courierTextBox1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.LinkLabel PortalF4LinkLabel;
        private System.Windows.Forms.LinkLabel PortalRlnLinkLabel;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.LinkLabel PortalSEDOLinkLabel;
        private System.Windows.Forms.LinkLabel PortalOVEDLinkLabel;
        private System.Windows.Forms.LinkLabel PortalELNLinkLabel;

        /// <summary>
        /// Stays empty if the constructor returns early, but then no label exists that could be
        /// clicked.
        /// </summary>
        String PortalF4Url = "";
        String PortalRlnUrl = "";
        /// <summary>
        /// Nothing in this form assigns it, so the null check in Dispose skips it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        public FSSEditForm() {
            // While plugins are still loading the form is only constructed, not shown, so controls
            // and service lookups are skipped; every control field stays null in that case.
            if (MelveLin.engine.GenericPluginsManager.pluginsLoadingInProgress) return;
            // Must run before the label texts below are set, because it is what creates the label
            // objects.
            InitializeComponent();
            // Read only once; a later change in the service address reaches neither the label nor
            // the click handler until the form is rebuilt.
            PortalF4Url = CourierPluginNalogPFR.Utils.FSS4ClientUtil.getServiceUrl();
            PortalRlnUrl = CourierPluginNalogPFR.Utils.FSSClientUtil.getServiceUrl();
            // The label prefixes match the LinkArea starts set in the designer ("Форма 4: " is 9
            // characters, "РЛН: " is 5), so only the address is clickable; changing a prefix means
            // changing its LinkArea too.
            PortalF4LinkLabel.Text = "Форма 4: " + PortalF4Url;
            PortalRlnLinkLabel.Text = "РЛН: " + PortalRlnUrl;
            // Built from the default ELN version each time, so the clicked address is recomputed
            // in the handler rather than stored.
            PortalELNLinkLabel.Text = "ЭЛН: " + CourierPluginNalogPFR.standard_plugins.fss.FSSELN.util.FSSELNUtil.getElnGateway(CourierPluginNalogPFR.standard_plugins.fss.FSSELN.util.FSSELNUtil.getDefaultELNVersion());
            // Queried here for the label and again in the click handler, so the two can differ if
            // the gateway changes in between.
            PortalOVEDLinkLabel.Text = "ОВЭД: " + CourierPluginNalogPFR.standard_plugins.fss.OKVED.util.FSSOKVEDUtil.getOkvedGateway();
            PortalSEDOLinkLabel.Text = "СЭДО: " + CourierPluginNalogPFR.standard_plugins.fss.SEDO.util.FSSEDOClient.getSEDOGateway();
        }

        /// <summary>
        /// Always reports "ФСС" regardless of what was assigned; the setter only passes the value
        /// to the base.
        /// </summary>
        public override string AbnType {
            get {
                return ("ФСС");
            }
            set {
                // Still stored by the base even though the getter above never returns it.
                base.AbnType = value;
            }
        }

        private void PortalF4LinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e) {
            // Opens the cached address as is, without the "?wsdl" suffix the ELN, OKVED and SEDO
            // handlers add.
            GenericArmEngine.viewInShell(PortalF4Url, false);
        }

        private void PortalRlnLinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e) {
            GenericArmEngine.viewInShell(PortalRlnUrl, false);
        }

        private void PortalELNLinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e) {
            // Clicking opens the service description (the address plus "?wsdl"), while the label
            // shows the bare address.
            GenericArmEngine.viewInShell(CourierPluginNalogPFR.standard_plugins.fss.FSSELN.util.FSSELNUtil.getElnGateway(CourierPluginNalogPFR.standard_plugins.fss.FSSELN.util.FSSELNUtil.getDefaultELNVersion()) + "?wsdl", false);
        }

        private void PortalOVEDLinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e) {
            GenericArmEngine.viewInShell(CourierPluginNalogPFR.standard_plugins.fss.OKVED.util.FSSOKVEDUtil.getOkvedGateway() + "?wsdl", false);
        }

        private void PortalSEDOLinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e) {
            GenericArmEngine.viewInShell(CourierPluginNalogPFR.standard_plugins.fss.SEDO.util.FSSEDOClient.getSEDOGateway() + "?wsdl", false);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            // Runs whether or not disposing is true, so the base form always releases its own
            // resources.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.fssRegNumBox = new Courier.NET.VisualComponents.CourierTextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.courierTextBox1 = new Courier.NET.VisualComponents.CourierTextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.PortalF4LinkLabel = new System.Windows.Forms.LinkLabel();
            this.PortalRlnLinkLabel = new System.Windows.Forms.LinkLabel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.PortalSEDOLinkLabel = new System.Windows.Forms.LinkLabel();
            this.PortalOVEDLinkLabel = new System.Windows.Forms.LinkLabel();
            this.PortalELNLinkLabel = new System.Windows.Forms.LinkLabel();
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
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabPageMain
            // 
            this.tabPageMain.Controls.Add(this.groupBox1);
            this.tabPageMain.Controls.Add(this.courierTextBox1);
            this.tabPageMain.Controls.Add(this.label3);
            this.tabPageMain.Controls.Add(this.fssRegNumBox);
            this.tabPageMain.Controls.Add(this.label2);
            this.tabPageMain.ForeColor = System.Drawing.Color.Black;
            this.tabPageMain.Size = new System.Drawing.Size(530, 323);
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
            this.tabPageMain.Controls.SetChildIndex(this.label2, 0);
            this.tabPageMain.Controls.SetChildIndex(this.fssRegNumBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.label3, 0);
            this.tabPageMain.Controls.SetChildIndex(this.courierTextBox1, 0);
            this.tabPageMain.Controls.SetChildIndex(this.groupBox1, 0);
            // 
            // tabControl1
            // 
            this.tabControl1.ForeColor = System.Drawing.Color.Black;
            this.tabControl1.Size = new System.Drawing.Size(538, 349);
            // 
            // blockedCheckBox
            // 
            this.blockedCheckBox.ForeColor = System.Drawing.Color.Black;
            // 
            // emailErrorLabel
            // 
            this.emailErrorLabel.Location = new System.Drawing.Point(145, 223);
            // 
            // codeErrorLabel
            // 
            this.codeErrorLabel.Location = new System.Drawing.Point(145, 71);
            // 
            // typeComboBox
            // 
            this.typeComboBox.ForeColor = System.Drawing.Color.Black;
            this.typeComboBox.Location = new System.Drawing.Point(337, 225);
            this.typeComboBox.Size = new System.Drawing.Size(267, 21);
            this.typeComboBox.Visible = false;
            // 
            // typeLabel
            // 
            this.typeLabel.ForeColor = System.Drawing.Color.Black;
            this.typeLabel.Location = new System.Drawing.Point(302, 228);
            this.typeLabel.Visible = false;
            // 
            // EmailLabel
            // 
            this.EmailLabel.ForeColor = System.Drawing.Color.Black;
            this.EmailLabel.Location = new System.Drawing.Point(80, 228);
            this.EmailLabel.Visible = false;
            // 
            // emailTextBox
            // 
            this.emailTextBox.ForeColor = System.Drawing.Color.Black;
            this.emailTextBox.Location = new System.Drawing.Point(166, 225);
            this.emailTextBox.Visible = false;
            // 
            // codeTextBox
            // 
            this.codeTextBox.ForeColor = System.Drawing.Color.Black;
            this.codeTextBox.Location = new System.Drawing.Point(167, 71);
            this.codeTextBox.MaxLength = 5;
            this.codeTextBox.Size = new System.Drawing.Size(229, 20);
            // 
            // nameTextBox
            // 
            this.nameTextBox.ForeColor = System.Drawing.Color.Black;
            this.nameTextBox.Size = new System.Drawing.Size(355, 20);
            // 
            // CodeLabel
            // 
            this.CodeLabel.ForeColor = System.Drawing.Color.Black;
            this.CodeLabel.Location = new System.Drawing.Point(80, 74);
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
            this.panel1.Size = new System.Drawing.Size(538, 50);
            // 
            // certs
            // 
            this.certs.ForeColor = System.Drawing.Color.Black;
            this.certs.Size = new System.Drawing.Size(530, 323);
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
            this.certListView.Size = new System.Drawing.Size(530, 278);
            // 
            // identifierTextBox
            // 
            this.identifierTextBox.ForeColor = System.Drawing.Color.Black;
            this.identifierTextBox.Location = new System.Drawing.Point(337, 199);
            this.identifierTextBox.Size = new System.Drawing.Size(267, 20);
            this.identifierTextBox.Visible = false;
            // 
            // subjIdLabel
            // 
            this.subjIdLabel.ForeColor = System.Drawing.Color.Black;
            this.subjIdLabel.Location = new System.Drawing.Point(284, 202);
            this.subjIdLabel.Visible = false;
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
            this.tabPageUsers.Size = new System.Drawing.Size(516, 291);
            // 
            // usersListView
            // 
            this.usersListView.ForeColor = System.Drawing.Color.Black;
            this.usersListView.Size = new System.Drawing.Size(510, 253);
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
            this.tabPageExtra.Size = new System.Drawing.Size(530, 323);
            // 
            // panelUsers
            // 
            this.panelUsers.ForeColor = System.Drawing.Color.Black;
            this.panelUsers.Size = new System.Drawing.Size(510, 32);
            // 
            // AdditionalTabControl
            // 
            this.AdditionalTabControl.ForeColor = System.Drawing.Color.Black;
            this.AdditionalTabControl.Size = new System.Drawing.Size(524, 317);
            // 
            // panelCerts
            // 
            this.panelCerts.ForeColor = System.Drawing.Color.Black;
            this.panelCerts.Size = new System.Drawing.Size(530, 32);
            // 
            // AbnCardTextEdit
            // 
            this.AbnCardTextEdit.ForeColor = System.Drawing.Color.Black;
            this.AbnCardTextEdit.Size = new System.Drawing.Size(229, 20);
            // 
            // AbnCardLabel
            // 
            this.AbnCardLabel.ForeColor = System.Drawing.Color.Black;
            // 
            // editCurrUserBtn
            // 
            this.editCurrUserBtn.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(1)))));
            this.editCurrUserBtn.UseCompatibleTextRendering = true;
            // 
            // fssRegNumBox
            // 
            this.fssRegNumBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.fssRegNumBox.BackColor = System.Drawing.Color.White;
            this.fssRegNumBox.CheckPattern = null;
            this.fssRegNumBox.DefaultProperty = null;
            this.fssRegNumBox.Description = "Адрес Internet-портала СФР для отправки Формы 4 (URL)";
            this.fssRegNumBox.DontCheckEmpty = false;
            this.fssRegNumBox.ExternalXMLField = null;
            this.fssRegNumBox.ExternalXMLWriteEmpty = false;
            this.fssRegNumBox.ForeColor = System.Drawing.Color.Black;
            this.fssRegNumBox.form = null;
            this.fssRegNumBox.IsDocHeader = false;
            this.fssRegNumBox.IsExternalXMLAttr = false;
            this.fssRegNumBox.Location = new System.Drawing.Point(167, 45);
            this.fssRegNumBox.MaxLength = 64;
            this.fssRegNumBox.Name = "fssRegNumBox";
            this.fssRegNumBox.Required = true;
            this.fssRegNumBox.Size = new System.Drawing.Size(355, 20);
            this.fssRegNumBox.TabIndex = 51;
            this.fssRegNumBox.ToolTipText = "Адрес Internet-портала СФР для отправки Формы 4 (URL)";
            this.fssRegNumBox.TrimTextValue = false;
            this.fssRegNumBox.XmlTagName = "FSSSite";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(86, 48);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(75, 13);
            this.label2.TabIndex = 50;
            this.label2.Text = "Портал СФР:";
            // 
            // courierTextBox1
            // 
            this.courierTextBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.courierTextBox1.BackColor = System.Drawing.Color.White;
            this.courierTextBox1.CheckPattern = null;
            this.courierTextBox1.DefaultProperty = null;
            this.courierTextBox1.Description = "Адрес Internet-портала СФР (URL)";
            this.courierTextBox1.DontCheckEmpty = false;
            this.courierTextBox1.Enabled = false;
            this.courierTextBox1.ExternalXMLField = null;
            this.courierTextBox1.ExternalXMLWriteEmpty = false;
            this.courierTextBox1.ForeColor = System.Drawing.Color.Black;
            this.courierTextBox1.form = null;
            this.courierTextBox1.IsDocHeader = false;
            this.courierTextBox1.IsExternalXMLAttr = false;
            this.courierTextBox1.Location = new System.Drawing.Point(167, 71);
            this.courierTextBox1.MaxLength = 64;
            this.courierTextBox1.Name = "courierTextBox1";
            this.courierTextBox1.Required = true;
            this.courierTextBox1.Size = new System.Drawing.Size(355, 20);
            this.courierTextBox1.TabIndex = 53;
            this.courierTextBox1.ToolTipText = "Адрес Internet-портала СФР (URL)";
            this.courierTextBox1.TrimTextValue = false;
            this.courierTextBox1.Visible = false;
            this.courierTextBox1.XmlTagName = "FSSSite1";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Enabled = false;
            this.label3.Location = new System.Drawing.Point(80, 74);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(81, 13);
            this.label3.TabIndex = 52;
            this.label3.Text = "Портал ФСС2:";
            this.label3.Visible = false;
            // 
            // PortalF4LinkLabel
            // 
            this.PortalF4LinkLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.PortalF4LinkLabel.AutoEllipsis = true;
            this.PortalF4LinkLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.PortalF4LinkLabel.LinkArea = new System.Windows.Forms.LinkArea(9, 200);
            this.PortalF4LinkLabel.Location = new System.Drawing.Point(27, 24);
            this.PortalF4LinkLabel.Name = "PortalF4LinkLabel";
            this.PortalF4LinkLabel.Size = new System.Drawing.Size(458, 17);
            this.PortalF4LinkLabel.TabIndex = 54;
            this.PortalF4LinkLabel.TabStop = true;
            this.PortalF4LinkLabel.Text = "Форма 4: (ссылка)";
            this.PortalF4LinkLabel.UseCompatibleTextRendering = true;
            this.PortalF4LinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.PortalF4LinkLabel_LinkClicked);
            // 
            // PortalRlnLinkLabel
            // 
            this.PortalRlnLinkLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.PortalRlnLinkLabel.AutoEllipsis = true;
            this.PortalRlnLinkLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.PortalRlnLinkLabel.LinkArea = new System.Windows.Forms.LinkArea(5, 200);
            this.PortalRlnLinkLabel.Location = new System.Drawing.Point(52, 41);
            this.PortalRlnLinkLabel.Name = "PortalRlnLinkLabel";
            this.PortalRlnLinkLabel.Size = new System.Drawing.Size(435, 17);
            this.PortalRlnLinkLabel.TabIndex = 55;
            this.PortalRlnLinkLabel.TabStop = true;
            this.PortalRlnLinkLabel.Text = "РЛН: (ссылка)";
            this.PortalRlnLinkLabel.UseCompatibleTextRendering = true;
            this.PortalRlnLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.PortalRlnLinkLabel_LinkClicked);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.PortalSEDOLinkLabel);
            this.groupBox1.Controls.Add(this.PortalOVEDLinkLabel);
            this.groupBox1.Controls.Add(this.PortalELNLinkLabel);
            this.groupBox1.Controls.Add(this.PortalF4LinkLabel);
            this.groupBox1.Controls.Add(this.PortalRlnLinkLabel);
            this.groupBox1.Location = new System.Drawing.Point(8, 97);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(514, 121);
            this.groupBox1.TabIndex = 56;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Обмен через портал";
            // 
            // PortalSEDOLinkLabel
            // 
            this.PortalSEDOLinkLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.PortalSEDOLinkLabel.AutoEllipsis = true;
            this.PortalSEDOLinkLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.PortalSEDOLinkLabel.LinkArea = new System.Windows.Forms.LinkArea(10, 200);
            this.PortalSEDOLinkLabel.Location = new System.Drawing.Point(10, 92);
            this.PortalSEDOLinkLabel.Name = "PortalSEDOLinkLabel";
            this.PortalSEDOLinkLabel.Size = new System.Drawing.Size(475, 17);
            this.PortalSEDOLinkLabel.TabIndex = 58;
            this.PortalSEDOLinkLabel.TabStop = true;
            this.PortalSEDOLinkLabel.Text = "СЭДО: (ссылка)";
            this.PortalSEDOLinkLabel.UseCompatibleTextRendering = true;
            this.PortalSEDOLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.PortalSEDOLinkLabel_LinkClicked);
            // 
            // PortalOVEDLinkLabel
            // 
            this.PortalOVEDLinkLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.PortalOVEDLinkLabel.AutoEllipsis = true;
            this.PortalOVEDLinkLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.PortalOVEDLinkLabel.LinkArea = new System.Windows.Forms.LinkArea(6, 200);
            this.PortalOVEDLinkLabel.Location = new System.Drawing.Point(40, 75);
            this.PortalOVEDLinkLabel.Name = "PortalOVEDLinkLabel";
            this.PortalOVEDLinkLabel.Size = new System.Drawing.Size(445, 17);
            this.PortalOVEDLinkLabel.TabIndex = 57;
            this.PortalOVEDLinkLabel.TabStop = true;
            this.PortalOVEDLinkLabel.Text = "ОВЭД: (ссылка)";
            this.PortalOVEDLinkLabel.UseCompatibleTextRendering = true;
            this.PortalOVEDLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.PortalOVEDLinkLabel_LinkClicked);
            // 
            // PortalELNLinkLabel
            // 
            this.PortalELNLinkLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.PortalELNLinkLabel.AutoEllipsis = true;
            this.PortalELNLinkLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.PortalELNLinkLabel.LinkArea = new System.Windows.Forms.LinkArea(5, 200);
            this.PortalELNLinkLabel.Location = new System.Drawing.Point(49, 58);
            this.PortalELNLinkLabel.Name = "PortalELNLinkLabel";
            this.PortalELNLinkLabel.Size = new System.Drawing.Size(436, 17);
            this.PortalELNLinkLabel.TabIndex = 56;
            this.PortalELNLinkLabel.TabStop = true;
            this.PortalELNLinkLabel.Text = "ЭЛН: (ссылка)";
            this.PortalELNLinkLabel.UseCompatibleTextRendering = true;
            this.PortalELNLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.PortalELNLinkLabel_LinkClicked);
            // 
            // FSSEditForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(538, 399);
            this.Name = "FSSEditForm";
            this.Text = "Form1";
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
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
