namespace CourierPluginNalogPFR.standard_plugins.reffilters
{
    partial class UPFRRefFilter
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.RegionComboBox = new Courier.NET.VisualComponents.CourierComboBox();
            this.SuspendLayout();
            // 
            // RegionComboBox
            // 
            this.RegionComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.RegionComboBox.BackColor = System.Drawing.Color.AntiqueWhite;
            this.RegionComboBox.CheckPattern = null;
            this.RegionComboBox.Description = null;
            this.RegionComboBox.DontCheckEmpty = false;
            this.RegionComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.RegionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.RegionComboBox.ExternalXMLField = null;
            this.RegionComboBox.ExternalXMLWriteEmpty = false;
            this.RegionComboBox.FormattingEnabled = true;
            this.RegionComboBox.IsDocHeader = false;
            this.RegionComboBox.IsExternalXMLAttr = false;
            this.RegionComboBox.Items.AddRange(new object[] {
            "[Все]",
            "[Мой регион]"});
            this.RegionComboBox.ItemTextFormat = null;
            this.RegionComboBox.Location = new System.Drawing.Point(3, 13);
            this.RegionComboBox.Name = "RegionComboBox";
            this.RegionComboBox.Reference = null;
            this.RegionComboBox.Required = false;
            this.RegionComboBox.Size = new System.Drawing.Size(500, 21);
            this.RegionComboBox.TabIndex = 0;
            this.RegionComboBox.ToolTipText = null;
            this.RegionComboBox.XmlTagName = "RegionComboBox_";
            this.RegionComboBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.RegionComboBox_DrawItem);
            // 
            // UPFRRefFilter
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.RegionComboBox);
            this.Name = "UPFRRefFilter";
            this.Size = new System.Drawing.Size(506, 37);
            this.ResumeLayout(false);

        }

        #endregion

        private Courier.NET.VisualComponents.CourierComboBox RegionComboBox;
    }

}
