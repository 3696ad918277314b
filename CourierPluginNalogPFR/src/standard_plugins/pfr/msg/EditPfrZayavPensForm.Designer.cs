namespace CourierPluginNalogPFR.standard_plugins.pfr.msg
{
    partial class EditPfrZayavPensForm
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
            this.components = new System.ComponentModel.Container();
            this.toolTip3 = new System.Windows.Forms.ToolTip(this.components);
            this.toolTip2 = new System.Windows.Forms.ToolTip(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // UPFRCodeEdit
            // 
            this.UPFRCodeEdit.Description = "Код УПФР по месту назначения пенсии";
            this.UPFRCodeEdit.Location = new System.Drawing.Point(222, 90);
            // 
            // UPFRNameLabel
            // 
            this.UPFRNameLabel.Location = new System.Drawing.Point(374, 93);
            this.UPFRNameLabel.Size = new System.Drawing.Size(319, 18);
            // 
            // label5
            // 
            this.label5.Size = new System.Drawing.Size(212, 13);
            this.label5.Text = "ОСФР по месту назначения пенсии";
            // 
            // SubjectBox
            // 
            this.SubjectBox.Size = new System.Drawing.Size(610, 20);
            // 
            // RcptBox
            // 
            this.RcptBox.Size = new System.Drawing.Size(610, 21);
            // 
            // toolTip3
            // 
            this.toolTip3.AutoPopDelay = 5000;
            this.toolTip3.InitialDelay = 100;
            this.toolTip3.ReshowDelay = 100;
            this.toolTip3.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.toolTip3.ToolTipTitle = "Код УПФР по месту жительства";
            // 
            // toolTip2
            // 
            this.toolTip2.AutoPopDelay = 5000;
            this.toolTip2.InitialDelay = 100;
            this.toolTip2.ReshowDelay = 100;
            this.toolTip2.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.toolTip2.ToolTipTitle = "Код УПФР по месту жительства";
            // 
            // toolTip1
            // 
            this.toolTip1.AutoPopDelay = 5000;
            this.toolTip1.InitialDelay = 100;
            this.toolTip1.ReshowDelay = 100;
            this.toolTip1.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.toolTip1.ToolTipTitle = "Код УПФР по месту жительства";
            // 
            // EditPfrZayavPensForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(705, 578);
            this.Name = "EditPfrZayavPensForm";
            this.Text = "Заявление о назначении пенсии";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.ToolTip toolTip2;
        private System.Windows.Forms.ToolTip toolTip3;
    }
}
