namespace CourierPluginNalogPFR.standard_plugins.nalog534.ut229
{
    partial class ReestrFilterForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.comboBox1 = new Courier.NET.VisualComponents.CourierComboBox();
            this.tbMin = new Courier.NET.VisualComponents.CourierTextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.tbMax = new Courier.NET.VisualComponents.CourierTextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.checkBox1 = new Courier.NET.VisualComponents.CourierCheckBox();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Location = new System.Drawing.Point(0, 126);
            this.panel1.Size = new System.Drawing.Size(436, 47);
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.checkBox1);
            this.panel3.Controls.Add(this.label2);
            this.panel3.Controls.Add(this.label3);
            this.panel3.Controls.Add(this.label1);
            this.panel3.Controls.Add(this.tbMax);
            this.panel3.Controls.Add(this.tbMin);
            this.panel3.Controls.Add(this.comboBox1);
            this.panel3.Size = new System.Drawing.Size(436, 126);
            this.panel3.Controls.SetChildIndex(this.comboBox1, 0);
            this.panel3.Controls.SetChildIndex(this.tbMin, 0);
            this.panel3.Controls.SetChildIndex(this.tbMax, 0);
            this.panel3.Controls.SetChildIndex(this.label1, 0);
            this.panel3.Controls.SetChildIndex(this.label3, 0);
            this.panel3.Controls.SetChildIndex(this.label2, 0);
            this.panel3.Controls.SetChildIndex(this.checkBox1, 0);
            // 
            // comboBox1
            // 
            this.comboBox1.BackColor = System.Drawing.Color.AntiqueWhite;
            this.comboBox1.CheckPattern = null;
            this.comboBox1.Description = null;
            this.comboBox1.DontCheckEmpty = false;
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.ExternalXMLField = null;
            this.comboBox1.ExternalXMLWriteEmpty = false;
            this.comboBox1.form = null;
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.IsDocHeader = false;
            this.comboBox1.IsExternalXMLAttr = false;
            this.comboBox1.ItemTextFormat = null;
            this.comboBox1.Location = new System.Drawing.Point(15, 52);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Reference = null;
            this.comboBox1.Required = false;
            this.comboBox1.Size = new System.Drawing.Size(121, 21);
            this.comboBox1.TabIndex = 3;
            this.comboBox1.ToolTipText = null;
            this.comboBox1.XmlTagName = "comboBox1_";
            // 
            // tbMin
            // 
            this.tbMin.BackColor = System.Drawing.Color.AntiqueWhite;
            this.tbMin.CheckPattern = null;
            this.tbMin.DefaultProperty = null;
            this.tbMin.Description = null;
            this.tbMin.DontCheckEmpty = false;
            this.tbMin.ExternalXMLField = null;
            this.tbMin.ExternalXMLWriteEmpty = false;
            this.tbMin.ForeColor = System.Drawing.Color.Black;
            this.tbMin.form = null;
            this.tbMin.IsDocHeader = false;
            this.tbMin.IsExternalXMLAttr = false;
            this.tbMin.Location = new System.Drawing.Point(155, 84);
            this.tbMin.Name = "tbMin";
            this.tbMin.Required = false;
            this.tbMin.Size = new System.Drawing.Size(60, 20);
            this.tbMin.TabIndex = 4;
            this.tbMin.Text = "1";
            this.tbMin.ToolTipText = null;
            this.tbMin.TrimTextValue = false;
            this.tbMin.XmlTagName = "courierTextBox1_min";
            this.tbMin.TextChanged += new System.EventHandler(this.courierTextBox1_TextChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 87);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(137, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "Номера строк реестра от";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 36);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(80, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Код операции:";
            // 
            // tbMax
            // 
            this.tbMax.BackColor = System.Drawing.Color.AntiqueWhite;
            this.tbMax.CheckPattern = null;
            this.tbMax.DefaultProperty = null;
            this.tbMax.Description = null;
            this.tbMax.DontCheckEmpty = false;
            this.tbMax.ExternalXMLField = null;
            this.tbMax.ExternalXMLWriteEmpty = false;
            this.tbMax.ForeColor = System.Drawing.Color.Black;
            this.tbMax.form = null;
            this.tbMax.IsDocHeader = false;
            this.tbMax.IsExternalXMLAttr = false;
            this.tbMax.Location = new System.Drawing.Point(246, 84);
            this.tbMax.Name = "tbMax";
            this.tbMax.Required = false;
            this.tbMax.Size = new System.Drawing.Size(60, 20);
            this.tbMax.TabIndex = 4;
            this.tbMax.Text = "100";
            this.tbMax.ToolTipText = null;
            this.tbMax.TrimTextValue = false;
            this.tbMax.XmlTagName = "courierTextBox1_max";
            this.tbMax.TextChanged += new System.EventHandler(this.courierTextBox1_TextChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(221, 87);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(19, 13);
            this.label3.TabIndex = 5;
            this.label3.Text = "до";
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.CheckPattern = null;
            this.checkBox1.Description = null;
            this.checkBox1.DontCheckEmpty = false;
            this.checkBox1.ExternalXMLField = null;
            this.checkBox1.ExternalXMLWriteEmpty = false;
            this.checkBox1.form = null;
            this.checkBox1.IsDocHeader = false;
            this.checkBox1.IsExternalXMLAttr = false;
            this.checkBox1.Location = new System.Drawing.Point(316, 87);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Required = false;
            this.checkBox1.Size = new System.Drawing.Size(108, 17);
            this.checkBox1.TabIndex = 7;
            this.checkBox1.Text = "показывать все";
            this.checkBox1.ToolTipText = null;
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.XmlTagName = "checkBox1_";
            this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // ReestrFilterForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(436, 173);
            this.Name = "ReestrFilterForm";
            this.Text = "Условия отбора данных для визуализации";
            this.Shown += new System.EventHandler(this.ReestrFilterForm_Shown);
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.ResumeLayout(false);
        }

        private Courier.NET.VisualComponents.CourierComboBox comboBox1;
        private System.Windows.Forms.Label label1;
        private Courier.NET.VisualComponents.CourierTextBox tbMin;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private Courier.NET.VisualComponents.CourierTextBox tbMax;
        private Courier.NET.VisualComponents.CourierCheckBox checkBox1;
    }
}
