namespace CourierPluginNalogPFR.autoscript
{
    partial class AutoScriptRSSettingsForm
    {
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Name = "AutoScriptRSSettingsForm";
            this.Text = "Настройки плагина \"Стандартный документооборот Респондента\"";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
