namespace CourierPluginNalogPFR.autoscript
{
    partial class AutoScriptFNSSettingsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.CreateOpisBox = new System.Windows.Forms.CheckBox();
            this.OpisFolderEdit = new System.Windows.Forms.TextBox();
            this.SelectTrebDirBtn = new System.Windows.Forms.Button();
            this.signerComboBox = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.KPPEdit = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // TargetAbonentsBox
            // 
            this.TargetAbonentsBox.ForeColor = System.Drawing.Color.Black;
            // 
            // ImportAllBox
            // 
            this.ImportAllBox.ForeColor = System.Drawing.Color.Black;
            // 
            // SignAllBox
            // 
            this.SignAllBox.ForeColor = System.Drawing.Color.Black;
            this.SignAllBox.Location = new System.Drawing.Point(12, 228);
            // 
            // EncryptAllBox
            // 
            this.EncryptAllBox.ForeColor = System.Drawing.Color.Black;
            this.EncryptAllBox.Location = new System.Drawing.Point(12, 251);
            // 
            // ExchangeBox
            // 
            this.ExchangeBox.ForeColor = System.Drawing.Color.Black;
            this.ExchangeBox.Location = new System.Drawing.Point(12, 274);
            // 
            // ImportFolderEdit
            // 
            this.ImportFolderEdit.ForeColor = System.Drawing.Color.Black;
            // 
            // ImportFromSubfoldersBox
            // 
            this.ImportFromSubfoldersBox.ForeColor = System.Drawing.Color.Black;
            // 
            // CreateOpisBox
            // 
            this.CreateOpisBox.AutoSize = true;
            this.CreateOpisBox.Location = new System.Drawing.Point(15, 122);
            this.CreateOpisBox.Name = "CreateOpisBox";
            this.CreateOpisBox.Size = new System.Drawing.Size(383, 17);
            this.CreateOpisBox.TabIndex = 14;
            this.CreateOpisBox.Text = "Создавать описи на основе ON_TREBKO (автоматизация для банков)";
            this.CreateOpisBox.UseVisualStyleBackColor = true;
            this.CreateOpisBox.CheckedChanged += new System.EventHandler(this.CreateOpisBox_CheckedChanged);
            // 
            // OpisFolderEdit
            // 
            this.OpisFolderEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.OpisFolderEdit.Location = new System.Drawing.Point(33, 145);
            this.OpisFolderEdit.Name = "OpisFolderEdit";
            this.OpisFolderEdit.ReadOnly = true;
            this.OpisFolderEdit.Size = new System.Drawing.Size(379, 20);
            this.OpisFolderEdit.TabIndex = 15;
            // 
            // SelectTrebDirBtn
            // 
            this.SelectTrebDirBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.SelectTrebDirBtn.Location = new System.Drawing.Point(418, 143);
            this.SelectTrebDirBtn.Name = "SelectTrebDirBtn";
            this.SelectTrebDirBtn.Size = new System.Drawing.Size(75, 23);
            this.SelectTrebDirBtn.TabIndex = 16;
            this.SelectTrebDirBtn.Text = "Выбрать";
            this.SelectTrebDirBtn.UseVisualStyleBackColor = true;
            this.SelectTrebDirBtn.Click += new System.EventHandler(this.SelectTrebDirBtn_Click);
            // 
            // signerComboBox
            // 
            this.signerComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.signerComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.signerComboBox.FormattingEnabled = true;
            this.signerComboBox.Location = new System.Drawing.Point(126, 190);
            this.signerComboBox.Name = "signerComboBox";
            this.signerComboBox.Size = new System.Drawing.Size(286, 21);
            this.signerComboBox.TabIndex = 20;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(123, 174);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(62, 13);
            this.label3.TabIndex = 19;
            this.label3.Text = "Подписант";
            // 
            // KPPEdit
            // 
            this.KPPEdit.Location = new System.Drawing.Point(33, 190);
            this.KPPEdit.MaxLength = 9;
            this.KPPEdit.Name = "KPPEdit";
            this.KPPEdit.Size = new System.Drawing.Size(87, 20);
            this.KPPEdit.TabIndex = 18;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(30, 174);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(30, 13);
            this.label4.TabIndex = 17;
            this.label4.Text = "КПП";
            // 
            // AutoScriptFNSSettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(505, 471);
            this.Controls.Add(this.signerComboBox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.KPPEdit);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.SelectTrebDirBtn);
            this.Controls.Add(this.OpisFolderEdit);
            this.Controls.Add(this.CreateOpisBox);
            this.Name = "AutoScriptFNSSettingsForm";
            this.Text = "Настройки плагина \"Стандартный документооборот НП\"";
            this.Controls.SetChildIndex(this.CreateOpisBox, 0);
            this.Controls.SetChildIndex(this.OpisFolderEdit, 0);
            this.Controls.SetChildIndex(this.SelectTrebDirBtn, 0);
            this.Controls.SetChildIndex(this.TargetAbonentsBox, 0);
            this.Controls.SetChildIndex(this.ImportAllBox, 0);
            this.Controls.SetChildIndex(this.SignAllBox, 0);
            this.Controls.SetChildIndex(this.EncryptAllBox, 0);
            this.Controls.SetChildIndex(this.ExchangeBox, 0);
            this.Controls.SetChildIndex(this.ImportFolderEdit, 0);
            this.Controls.SetChildIndex(this.ImportFromSubfoldersBox, 0);
            this.Controls.SetChildIndex(this.label4, 0);
            this.Controls.SetChildIndex(this.KPPEdit, 0);
            this.Controls.SetChildIndex(this.label3, 0);
            this.Controls.SetChildIndex(this.signerComboBox, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Button SelectTrebDirBtn;
        public System.Windows.Forms.CheckBox CreateOpisBox;
        public System.Windows.Forms.TextBox OpisFolderEdit;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        public System.Windows.Forms.ComboBox signerComboBox;
        public System.Windows.Forms.TextBox KPPEdit;
    }
}
