namespace CourierPluginNalogPFR.standard_plugins.nalog_old
{
    public class RequestDocFormOld : CourierPluginNalogPFR.standard_plugins.nalog534.ZIV.RequestDocForm
    {
        /// <summary> 
        /// Требуется переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public RequestDocFormOld():base()
        {
            this.DocType = "ZIV";
            if (MelveLin.engine.GenericPluginsManager.pluginsLoadingInProgress)
                return;

            InitializeComponent();

            //Запрет редактирования наименования плательщика
            this.payerNameEdit.textBox.ReadOnly = true;
            this.payerNameEdit.textBox.BackColor = System.Drawing.Color.Gainsboro;
        }
        /// <summary> 
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором компонентов

        /// <summary> 
        /// Обязательный метод для поддержки конструктора - не изменяйте 
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            this.payerNameEdit.Text = "";
            this.courierLabeledEdit3.Text = "";
            this.courierLabeledEdit5.Text = "";
            this.courierLabeledEdit4.Text = "";
            this.courierLabeledEdit7.Text = "";
            this.courierLabeledEdit6.Text = "";
            // 
            // RequestDocFormOld
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(693, 427);
            this.Name = "RequestDocFormOld";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
