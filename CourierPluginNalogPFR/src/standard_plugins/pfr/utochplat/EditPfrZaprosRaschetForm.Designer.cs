using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;

namespace CourierPluginNalogPFR.standard_plugins.pfr.utochplat
{
    [Courier.NET.engine.CourierDocForm]
    public class EditPfrZaprosRaschetForm : Courier.NET.VisualComponents.CourierDocumentBaseForm
    {
        public Courier.NET.VisualComponents.CourierGroupBox mainRequestPanel;
        public Courier.NET.VisualComponents.CourierLabeledEdit UPFRCodeEdit;
        public Courier.NET.VisualComponents.CourierLabeledEdit RegNumEdit;
        public Courier.NET.VisualComponents.CourierDatePicker DatePicker;
        public System.Windows.Forms.Label label1;
        public Courier.NET.VisualComponents.CourierLabeledEdit AnswerCodeEdit;
        
        /// <summary>
        /// Необходимая переменная конструктора.
        /// </summary>
        private IContainer components = null;
		
        public EditPfrZaprosRaschetForm()
        {
            DocType = "УточнениеПлатежей";
            DocCode = "1";

            if (MelveLin.engine.GenericPluginsManager.pluginsLoadingInProgress)
                return;

            InitializeComponent();
        }

       private XmlNode DatePicker_GenerateExternalXml(object sender, XmlNode parent)
        {
            return MelveLin.util.XmlUtil.AppendNode(parent,DatePicker.ExternalXMLField,DatePicker.Value.Date.ToString("yyyy-MM-dd"));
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

        #region Код, автоматически созданный конструктором форм Windows

        /// <summary>
        /// Метод поддержки конструктора - не изменяйте 
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainRequestPanel = new Courier.NET.VisualComponents.CourierGroupBox();
            this.AnswerCodeEdit = new Courier.NET.VisualComponents.CourierLabeledEdit();
            this.DatePicker = new Courier.NET.VisualComponents.CourierDatePicker();
            this.label1 = new System.Windows.Forms.Label();
            this.UPFRCodeEdit = new Courier.NET.VisualComponents.CourierLabeledEdit();
            this.RegNumEdit = new Courier.NET.VisualComponents.CourierLabeledEdit();
            this.mainRequestPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            this.cancelButton.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(1)))));
            this.cancelButton.UseCompatibleTextRendering = true;
            // 
            // okButton
            // 
            this.okButton.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(1)))));
            this.okButton.UseCompatibleTextRendering = true;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Black;
            this.panel1.Location = new System.Drawing.Point(0, 310);
            this.panel1.Size = new System.Drawing.Size(498, 47);
            // 
            // mainRequestPanel
            // 
            this.mainRequestPanel.Controls.Add(this.AnswerCodeEdit);
            this.mainRequestPanel.Controls.Add(this.DatePicker);
            this.mainRequestPanel.Controls.Add(this.label1);
            this.mainRequestPanel.Controls.Add(this.UPFRCodeEdit);
            this.mainRequestPanel.Controls.Add(this.RegNumEdit);
            this.mainRequestPanel.Description = null;
            this.mainRequestPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainRequestPanel.ExternalXMLField = "Запрос";
            this.mainRequestPanel.Location = new System.Drawing.Point(0, 62);
            this.mainRequestPanel.Name = "mainRequestPanel";
            this.mainRequestPanel.Size = new System.Drawing.Size(498, 248);
            this.mainRequestPanel.TabIndex = 5;
            this.mainRequestPanel.TabStop = false;
            this.mainRequestPanel.Text = "Данные запроса";
            this.mainRequestPanel.ToolTipText = null;
            // 
            // AnswerCodeEdit
            // 
            this.AnswerCodeEdit.CheckPattern = null;
            this.AnswerCodeEdit.Description = null;
            this.AnswerCodeEdit.DontCheckEmpty = false;
            this.AnswerCodeEdit.ExternalXMLField = "кодОтвета";
            this.AnswerCodeEdit.ExternalXMLWriteEmpty = false;
            this.AnswerCodeEdit.IsDocHeader = false;
            this.AnswerCodeEdit.IsExternalXMLAttr = false;
            this.AnswerCodeEdit.LabelColor = System.Drawing.SystemColors.WindowText;
            this.AnswerCodeEdit.LabelFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.AnswerCodeEdit.LabelText = "код ответа";
            this.AnswerCodeEdit.Location = new System.Drawing.Point(381, 19);
            this.AnswerCodeEdit.MaxTextLength = 32767;
            this.AnswerCodeEdit.Name = "AnswerCodeEdit";
            this.AnswerCodeEdit.Orientation = Courier.NET.VisualComponents.CourierLabeledEdit.ControlsOrientation.Vertical;
            this.AnswerCodeEdit.ReadOnly = false;
            this.AnswerCodeEdit.Required = false;
            this.AnswerCodeEdit.Size = new System.Drawing.Size(82, 41);
            this.AnswerCodeEdit.TabIndex = 4;
            this.AnswerCodeEdit.ToolTipText = null;
            this.AnswerCodeEdit.TrimTextValue = false;
            this.AnswerCodeEdit.Visible = false;
            this.AnswerCodeEdit.XmlTagName = "кодОтвета";
            // 
            // DatePicker
            // 
            this.DatePicker.BackColor = System.Drawing.Color.White;
            this.DatePicker.CheckPattern = null;
            this.DatePicker.Description = null;
            this.DatePicker.DontCheckEmpty = false;
            this.DatePicker.ExternalXMLField = "наДату";
            this.DatePicker.ExternalXMLWriteEmpty = false;
            this.DatePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.DatePicker.IsDocHeader = false;
            this.DatePicker.IsExternalXMLAttr = false;
            this.DatePicker.Location = new System.Drawing.Point(67, 57);
            this.DatePicker.Name = "DatePicker";
            this.DatePicker.Required = true;
            this.DatePicker.Size = new System.Drawing.Size(97, 20);
            this.DatePicker.TabIndex = 3;
            this.DatePicker.ToolTipText = null;
            this.DatePicker.XmlTagName = "наДату";
            this.DatePicker.GenerateExternalXml += new Courier.NET.VisualComponents.CourierDatePicker.GenerateXMLEventHandler(DatePicker_GenerateExternalXml);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 60);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(49, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "На дату:";
            // 
            // UPFRCodeEdit
            // 
            this.UPFRCodeEdit.CheckPattern = null;
            this.UPFRCodeEdit.Description = null;
            this.UPFRCodeEdit.DontCheckEmpty = false;
            this.UPFRCodeEdit.ExternalXMLField = "кодУПФР";
            this.UPFRCodeEdit.ExternalXMLWriteEmpty = false;
            this.UPFRCodeEdit.IsDocHeader = false;
            this.UPFRCodeEdit.IsExternalXMLAttr = false;
            this.UPFRCodeEdit.LabelColor = System.Drawing.SystemColors.WindowText;
            this.UPFRCodeEdit.LabelFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.UPFRCodeEdit.LabelText = "Код Отделения СФР";
            this.UPFRCodeEdit.Location = new System.Drawing.Point(221, 19);
            this.UPFRCodeEdit.MaxTextLength = 32767;
            this.UPFRCodeEdit.Name = "UPFRCodeEdit";
            this.UPFRCodeEdit.Orientation = Courier.NET.VisualComponents.CourierLabeledEdit.ControlsOrientation.Vertical;
            this.UPFRCodeEdit.ReadOnly = true;
            this.UPFRCodeEdit.Required = false;
            this.UPFRCodeEdit.Size = new System.Drawing.Size(150, 41);
            this.UPFRCodeEdit.TabIndex = 1;
            this.UPFRCodeEdit.ToolTipText = null;
            this.UPFRCodeEdit.TrimTextValue = false;
            this.UPFRCodeEdit.XmlTagName = "кодУПФР";
            // 
            // RegNumEdit
            // 
            this.RegNumEdit.CheckPattern = null;
            this.RegNumEdit.Description = null;
            this.RegNumEdit.DontCheckEmpty = false;
            this.RegNumEdit.ExternalXMLField = "регистрационныйНомерПлательщика";
            this.RegNumEdit.ExternalXMLWriteEmpty = false;
            this.RegNumEdit.IsDocHeader = false;
            this.RegNumEdit.IsExternalXMLAttr = false;
            this.RegNumEdit.LabelColor = System.Drawing.SystemColors.WindowText;
            this.RegNumEdit.LabelFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.RegNumEdit.LabelText = "Рег. номер Страхователя";
            this.RegNumEdit.Location = new System.Drawing.Point(12, 19);
            this.RegNumEdit.MaxTextLength = 32767;
            this.RegNumEdit.Name = "RegNumEdit";
            this.RegNumEdit.Orientation = Courier.NET.VisualComponents.CourierLabeledEdit.ControlsOrientation.Vertical;
            this.RegNumEdit.ReadOnly = true;
            this.RegNumEdit.Required = false;
            this.RegNumEdit.Size = new System.Drawing.Size(193, 41);
            this.RegNumEdit.TabIndex = 0;
            this.RegNumEdit.ToolTipText = null;
            this.RegNumEdit.TrimTextValue = false;
            this.RegNumEdit.XmlTagName = "РегНомер";
            // 
            // EditPfrZaprosRaschetForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(498, 357);
            this.Controls.Add(this.mainRequestPanel);
            this.Description = "Запрос об уточнении платежей";
            this.Name = "EditPfrZaprosRaschetForm";
            this.Text = "Запрос об уточнении платежей";
            this.Controls.SetChildIndex(this.panel1, 0);
            this.Controls.SetChildIndex(this.mainRequestPanel, 0);
            this.mainRequestPanel.ResumeLayout(false);
            this.mainRequestPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
