namespace CourierPluginNalogPFR.autoscript
{
    partial class AutoScriptPFRSettingsForm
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
            this.SuspendLayout();
            // 
            // ImportFromSubfoldersBox
            // 
            this.ImportFromSubfoldersBox.Size = new System.Drawing.Size(242, 17);
            this.ImportFromSubfoldersBox.Text = "Использовать подкаталоги по Рег.номеру";
            // 
            // AutoScriptPFRSettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(510, 320);
            this.Name = "AutoScriptPFRSettingsForm";
            this.Text = "Настройки плагина \"Стандартный документооборот Страхователя\"";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
