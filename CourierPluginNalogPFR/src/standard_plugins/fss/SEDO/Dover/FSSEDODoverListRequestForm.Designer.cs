namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Dover
{
    public partial class FSSEDODoverListRequestForm : Courier.NET.VisualComponents.CourierDocumentBaseForm, CourierNETLib.VisualComponents.IGeneratingTransportXml
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public FSSEDODoverListRequestForm()
        {
            
            try
            {

            DocType = "ФССЭДО";
            DocCode = "ЗапросМЧД";

            if (MelveLin.engine.GenericPluginsManager.pluginsLoadingInProgress)
                return;

            InitializeComponent();

            saveBtn.Visible = false;
            loadBtn.Visible = false;
            открытьШаблонToolStripMenuItem.Visible = сохранитьКакШаблонToolStripMenuItem.Visible = false;

            }
            catch
            {

            }

        }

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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Text = "DoverListRequestForm";
        }

        #endregion
    }
}
