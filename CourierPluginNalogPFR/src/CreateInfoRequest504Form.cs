/*
 * Form for 5.04 information-service requests that reuses the 5.03 form's behaviour, changing only
 * the document version and the layout. The constructor sets the document identity and returns
 * early while plugins load; otherwise it rearranges the inherited controls. init2 runs the base
 * setup and then replaces its version. generateXml builds the XML through the 5.03 generator.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Courier.NET;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.VisualComponents;
using Courier.NET.standard_plugins;

using Courier.NET.GUI;

using MelveLin.util;
using MelveLin.GUI;
using MelveLin.engine;
using TcKs.MSOffice.Excel;
using TcKs.MSOffice.Common.API;


namespace CourierPluginNalogPFR
{
    /// <summary>
    /// Form for format 5.04: same behaviour and XML generator as 5.03, with its own version and
    /// layout.
    /// </summary>
    [CourierDocForm]
    public class CreateInfoRequest504Form : CreateInfoRequest503Form
    {
        /// <summary>
        /// Hides the base class's own container; each Dispose frees its own before calling the
        /// base.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public CreateInfoRequest504Form()
        {

            this.DocType = "ION-REQUEST5";
            this.DocCode = knd;
            // Set before the early return so the document identity exists even while plugins are
            // loading.
            DocVersion = "5.04";

            if (GenericPluginsManager.pluginsLoadingInProgress)
                return;
            // Runs after the base constructor has built the controls, so its settings override the
            // base layout.
            InitializeComponent();
        }

        protected override void init2()
        {
            
            // The base sets "5.03"; this version must be set after it to take effect.
            base.init2();
            DocVersion = "5.04";
        }

        public override string generateXml()
        {
            // Uses the 5.03 generator; the version in the output comes from DocVersion, which is
            // "5.04" here.
            XmlDocument pp = CourierPluginNalogPFR.standard_plugins.nalog534.ION.ION503Generator.FillIONDocument(this);
            // Replaces the form's payer record with the one the generator holds after filling.
            payerAbn = CourierPluginNalogPFR.standard_plugins.nalog534.ION.ION501Generator.npAbn;
            return XmlUtil.serializeToXmlString(pp);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Creates no controls; it only moves, resizes and relabels controls built by the base
        /// forms.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox4.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // addOKTMOcouple
            // 
            this.addOKTMOcouple.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(1)))));
            this.addOKTMOcouple.Location = new System.Drawing.Point(3, 12);
            this.addOKTMOcouple.Size = new System.Drawing.Size(136, 23);
            this.addOKTMOcouple.Text = "Добавить ОКТМО-КБК";
            this.addOKTMOcouple.UseCompatibleTextRendering = true;
            // 
            // groupBox4
            // 
            this.groupBox4.Location = new System.Drawing.Point(0, 138);
            this.groupBox4.Size = new System.Drawing.Size(748, 111);
            // 
            // requestParam5
            // 
            this.requestParam5.Location = new System.Drawing.Point(485, 80);
            // 
            // requestParam3
            // 
            this.requestParam3.Location = new System.Drawing.Point(204, 76);
            this.requestParam3.Size = new System.Drawing.Size(229, 21);
            // 
            // requestParam2
            // 
            this.requestParam2.Location = new System.Drawing.Point(148, 76);
            this.requestParam2.Size = new System.Drawing.Size(232, 21);
            // 
            // responseType
            // 
            this.responseType.Location = new System.Drawing.Point(77, 76);
            // 
            // requestType
            // 
            this.requestType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.requestType.DropDownWidth = 600;
            this.requestType.Size = new System.Drawing.Size(659, 21);
            // 
            // addPairButton
            // 
            this.addPairButton.Location = new System.Drawing.Point(145, 12);
            this.addPairButton.Size = new System.Drawing.Size(137, 23);
            this.addPairButton.Text = "Добавить ОКАТО-КБК";
            // 
            // removePairButton
            // 
            this.removePairButton.Location = new System.Drawing.Point(3, 38);
            this.removePairButton.Size = new System.Drawing.Size(279, 23);
            this.removePairButton.Text = "Удалить ОКТМО(ОКАТО)-КБК";
            // 
            // kppTextBox
            // 
            this.kppTextBox.Location = new System.Drawing.Point(649, 19);
            // 
            // label21
            // 
            this.label21.Location = new System.Drawing.Point(25, 80);
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(145, 80);
            // 
            // panel1
            // 
            this.panel1.Location = new System.Drawing.Point(0, 427);
            // 
            // F12HintLabel
            // 
            this.F12HintLabel.Location = new System.Drawing.Point(301, 43);
            // 
            // CreateInfoRequest504Form
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(748, 496);
            this.Name = "CreateInfoRequest504Form";
            this.Text = "Запрос на информационное обслуживание (версия 5.04)";
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

    }
}
