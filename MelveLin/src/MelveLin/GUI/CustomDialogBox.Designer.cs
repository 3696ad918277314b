namespace MelveLin.GUI
{
    partial class CustomDialogBox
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomDialogBox));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.copyBtn = new System.Windows.Forms.ToolStripButton();
            this.NeverAskCheckBox = new System.Windows.Forms.CheckBox();
            this.IconBox = new System.Windows.Forms.PictureBox();
            this.MessageLabel = new System.Windows.Forms.Label();
            this.hintPanel = new System.Windows.Forms.Panel();
            this.FAQLabel = new System.Windows.Forms.LinkLabel();
            this.lampBox = new System.Windows.Forms.PictureBox();
            this.hintLabel = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.IconBox)).BeginInit();
            this.hintPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lampBox)).BeginInit();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.AutoSize = false;
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyBtn});
            this.toolStrip1.Location = new System.Drawing.Point(0, 168);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.toolStrip1.Size = new System.Drawing.Size(487, 32);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // copyBtn
            // 
            this.copyBtn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.copyBtn.Image = ((System.Drawing.Image)(resources.GetObject("copyBtn.Image")));
            this.copyBtn.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.copyBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.copyBtn.Name = "copyBtn";
            this.copyBtn.Size = new System.Drawing.Size(23, 29);
            this.copyBtn.Text = "Копировать в буфер обмена";
            this.copyBtn.Click += new System.EventHandler(this.copyBtn_Click);
            // 
            // NeverAskCheckBox
            // 
            this.NeverAskCheckBox.BackColor = System.Drawing.Color.Gainsboro;
            this.NeverAskCheckBox.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.NeverAskCheckBox.ForeColor = System.Drawing.Color.Blue;
            this.NeverAskCheckBox.Location = new System.Drawing.Point(0, 51);
            this.NeverAskCheckBox.Name = "NeverAskCheckBox";
            this.NeverAskCheckBox.Padding = new System.Windows.Forms.Padding(10, 3, 3, 3);
            this.NeverAskCheckBox.Size = new System.Drawing.Size(487, 26);
            this.NeverAskCheckBox.TabIndex = 1;
            this.NeverAskCheckBox.Text = "checkBox1";
            this.NeverAskCheckBox.UseVisualStyleBackColor = false;
            this.NeverAskCheckBox.Visible = false;
            // 
            // IconBox
            // 
            this.IconBox.Location = new System.Drawing.Point(12, 12);
            this.IconBox.Name = "IconBox";
            this.IconBox.Size = new System.Drawing.Size(32, 32);
            this.IconBox.TabIndex = 2;
            this.IconBox.TabStop = false;
            // 
            // MessageLabel
            // 
            this.MessageLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.MessageLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.MessageLabel.Location = new System.Drawing.Point(50, 12);
            this.MessageLabel.Name = "MessageLabel";
            this.MessageLabel.Size = new System.Drawing.Size(437, 32);
            this.MessageLabel.TabIndex = 3;
            this.MessageLabel.Text = "label1";
            this.MessageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // hintPanel
            // 
            this.hintPanel.BackColor = System.Drawing.Color.Cornsilk;
            this.hintPanel.Controls.Add(this.FAQLabel);
            this.hintPanel.Controls.Add(this.lampBox);
            this.hintPanel.Controls.Add(this.hintLabel);
            this.hintPanel.Controls.Add(this.label1);
            this.hintPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.hintPanel.Location = new System.Drawing.Point(0, 77);
            this.hintPanel.Name = "hintPanel";
            this.hintPanel.Size = new System.Drawing.Size(487, 91);
            this.hintPanel.TabIndex = 9;
            // 
            // FAQLabel
            // 
            this.FAQLabel.AutoSize = true;
            this.FAQLabel.BackColor = System.Drawing.Color.Transparent;
            this.FAQLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.FAQLabel.LinkArea = new System.Windows.Forms.LinkArea(40, 62);
            this.FAQLabel.Location = new System.Drawing.Point(11, 70);
            this.FAQLabel.Name = "FAQLabel";
            this.FAQLabel.Size = new System.Drawing.Size(324, 17);
            this.FAQLabel.TabIndex = 9;
            this.FAQLabel.TabStop = true;
            this.FAQLabel.Text = "Возможно, Вы найдете больше информации, прочтя FAQ!";
            this.FAQLabel.UseCompatibleTextRendering = true;
            this.FAQLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.FAQLabel_LinkClicked);
            // 
            // lampBox
            // 
            this.lampBox.BackColor = System.Drawing.Color.Transparent;
            this.lampBox.Location = new System.Drawing.Point(14, 31);
            this.lampBox.Name = "lampBox";
            this.lampBox.Size = new System.Drawing.Size(32, 32);
            this.lampBox.TabIndex = 2;
            this.lampBox.TabStop = false;
            // 
            // hintLabel
            // 
            this.hintLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.hintLabel.AutoEllipsis = true;
            this.hintLabel.BackColor = System.Drawing.Color.Transparent;
            this.hintLabel.Location = new System.Drawing.Point(52, 16);
            this.hintLabel.Name = "hintLabel";
            this.hintLabel.Size = new System.Drawing.Size(433, 47);
            this.hintLabel.TabIndex = 1;
            this.hintLabel.Text = "Нет подсказок...";
            this.hintLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label1.ForeColor = System.Drawing.Color.DodgerBlue;
            this.label1.Location = new System.Drawing.Point(11, 3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(210, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Подсказка от Службы Поддержки";
            // 
            // CustomDialogBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(487, 200);
            this.Controls.Add(this.NeverAskCheckBox);
            this.Controls.Add(this.hintPanel);
            this.Controls.Add(this.MessageLabel);
            this.Controls.Add(this.IconBox);
            this.Controls.Add(this.toolStrip1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CustomDialogBox";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Сообщение";
            this.Load += new System.EventHandler(this.CustomDialogBox_Load);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.CustomDialogBox_KeyUp);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.IconBox)).EndInit();
            this.hintPanel.ResumeLayout(false);
            this.hintPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lampBox)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.CheckBox NeverAskCheckBox;
        private System.Windows.Forms.PictureBox IconBox;
        private System.Windows.Forms.Label MessageLabel;
        private System.Windows.Forms.Panel hintPanel;
        private System.Windows.Forms.LinkLabel FAQLabel;
        private System.Windows.Forms.PictureBox lampBox;
        private System.Windows.Forms.Label hintLabel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ToolStripButton copyBtn;
    }
}
