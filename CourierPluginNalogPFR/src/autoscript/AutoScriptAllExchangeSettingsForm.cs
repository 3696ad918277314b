/*
 * Shows a fixed-size dialog with the common AutoScript settings and does no loading or saving
 * itself. Callers fill and read its public controls directly and act on the OK or Cancel result,
 * which the two buttons set through DialogResult, AcceptButton and CancelButton.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CourierPluginNalogPFR.autoscript
{
    /// <summary>
    /// Common settings of an AutoScript plugin: whose documents are processed, the import folder
    /// and which stages (import, sign, encrypt, exchange) a run performs. The per-direction forms
    /// add their own fields below these.
    /// </summary>
    public class AutoScriptAllExchangeSettingsForm : Form
    {
        public ComboBox TargetAbonentsBox;
        public CheckBox ImportAllBox;
        public TextBox ImportFolderEdit;
        public CheckBox ImportFromSubfoldersBox;
        public CheckBox SignAllBox;
        public CheckBox EncryptAllBox;
        public CheckBox ExchangeBox;
        protected Button SelectImportDirBtn;
        protected Button OKBtn;
        protected Button CancelBtn;
        protected Label TargetLabel;

        public AutoScriptAllExchangeSettingsForm()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.TargetLabel = new Label();
            this.TargetAbonentsBox = new ComboBox();
            this.ImportAllBox = new CheckBox();
            this.ImportFolderEdit = new TextBox();
            this.SelectImportDirBtn = new Button();
            this.ImportFromSubfoldersBox = new CheckBox();
            this.SignAllBox = new CheckBox();
            this.EncryptAllBox = new CheckBox();
            this.ExchangeBox = new CheckBox();
            this.OKBtn = new Button();
            this.CancelBtn = new Button();
            this.SuspendLayout();

            this.TargetLabel.AutoSize = true;
            this.TargetLabel.Location = new Point(12, 9);
            this.TargetLabel.Name = "TargetLabel";
            this.TargetLabel.Text = "Обрабатывать документы:";

            this.TargetAbonentsBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.TargetAbonentsBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.TargetAbonentsBox.Location = new Point(15, 27);
            this.TargetAbonentsBox.Name = "TargetAbonentsBox";
            this.TargetAbonentsBox.Size = new Size(478, 21);
            this.TargetAbonentsBox.TabIndex = 1;

            this.ImportAllBox.AutoSize = true;
            this.ImportAllBox.Location = new Point(15, 56);
            this.ImportAllBox.Name = "ImportAllBox";
            this.ImportAllBox.TabIndex = 2;
            this.ImportAllBox.Text = "Импортировать файлы из каталога";
            this.ImportAllBox.UseVisualStyleBackColor = true;

            this.ImportFolderEdit.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.ImportFolderEdit.Location = new Point(33, 77);
            this.ImportFolderEdit.Name = "ImportFolderEdit";
            this.ImportFolderEdit.Size = new Size(379, 20);
            this.ImportFolderEdit.TabIndex = 3;

            this.SelectImportDirBtn.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.SelectImportDirBtn.Location = new Point(418, 75);
            this.SelectImportDirBtn.Name = "SelectImportDirBtn";
            this.SelectImportDirBtn.Size = new Size(75, 23);
            this.SelectImportDirBtn.TabIndex = 4;
            this.SelectImportDirBtn.Text = "Выбрать";
            this.SelectImportDirBtn.UseVisualStyleBackColor = true;
            this.SelectImportDirBtn.Click += new EventHandler(this.SelectImportDirBtn_Click);

            this.ImportFromSubfoldersBox.AutoSize = true;
            this.ImportFromSubfoldersBox.Location = new Point(33, 100);
            this.ImportFromSubfoldersBox.Name = "ImportFromSubfoldersBox";
            this.ImportFromSubfoldersBox.TabIndex = 5;
            this.ImportFromSubfoldersBox.Text = "Искать файлы в подкаталогах";
            this.ImportFromSubfoldersBox.UseVisualStyleBackColor = true;

            this.SignAllBox.AutoSize = true;
            this.SignAllBox.Location = new Point(12, 130);
            this.SignAllBox.Name = "SignAllBox";
            this.SignAllBox.TabIndex = 6;
            this.SignAllBox.Text = "Подписывать проверенные документы";
            this.SignAllBox.UseVisualStyleBackColor = true;

            this.EncryptAllBox.AutoSize = true;
            this.EncryptAllBox.Location = new Point(12, 153);
            this.EncryptAllBox.Name = "EncryptAllBox";
            this.EncryptAllBox.TabIndex = 7;
            this.EncryptAllBox.Text = "Шифровать подписанные документы";
            this.EncryptAllBox.UseVisualStyleBackColor = true;

            this.ExchangeBox.AutoSize = true;
            this.ExchangeBox.Location = new Point(12, 176);
            this.ExchangeBox.Name = "ExchangeBox";
            this.ExchangeBox.TabIndex = 8;
            this.ExchangeBox.Text = "Выполнять сеанс связи";
            this.ExchangeBox.UseVisualStyleBackColor = true;

            this.OKBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.OKBtn.DialogResult = DialogResult.OK;
            this.OKBtn.Location = new Point(337, 285);
            this.OKBtn.Name = "OKBtn";
            this.OKBtn.Size = new Size(75, 23);
            this.OKBtn.TabIndex = 20;
            this.OKBtn.Text = "OK";
            this.OKBtn.UseVisualStyleBackColor = true;

            this.CancelBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.CancelBtn.DialogResult = DialogResult.Cancel;
            this.CancelBtn.Location = new Point(418, 285);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.Size = new Size(75, 23);
            this.CancelBtn.TabIndex = 21;
            this.CancelBtn.Text = "Отмена";
            this.CancelBtn.UseVisualStyleBackColor = true;

            this.AcceptButton = this.OKBtn;
            this.CancelButton = this.CancelBtn;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(510, 320);
            this.Controls.Add(this.TargetLabel);
            this.Controls.Add(this.TargetAbonentsBox);
            this.Controls.Add(this.ImportAllBox);
            this.Controls.Add(this.ImportFolderEdit);
            this.Controls.Add(this.SelectImportDirBtn);
            this.Controls.Add(this.ImportFromSubfoldersBox);
            this.Controls.Add(this.SignAllBox);
            this.Controls.Add(this.EncryptAllBox);
            this.Controls.Add(this.ExchangeBox);
            this.Controls.Add(this.OKBtn);
            this.Controls.Add(this.CancelBtn);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AutoScriptAllExchangeSettingsForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Настройки автоматического документооборота";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void SelectImportDirBtn_Click(object sender, EventArgs e)
        {
            // The browser opens on the folder currently typed in the field. Cancelling the browser
            // leaves the field unchanged.
            using (FolderBrowserDialog fb = new FolderBrowserDialog() { Description = "Укажите каталог импорта", SelectedPath = ImportFolderEdit.Text, ShowNewFolderButton = true })
            {
                if (fb.ShowDialog() != DialogResult.OK) return;
                ImportFolderEdit.Text = fb.SelectedPath;
            }
        }
    }
}
