namespace MelveLin.VisualControls
{
    partial class SelectDirectory
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.selectDirBtn = new System.Windows.Forms.Button();
            this.pathDirTextBox = new System.Windows.Forms.TextBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // selectDirBtn
            // 
            this.selectDirBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.selectDirBtn.BackColor = System.Drawing.SystemColors.Control;
            this.selectDirBtn.Location = new System.Drawing.Point(437, 1);
            this.selectDirBtn.Name = "selectDirBtn";
            this.selectDirBtn.Size = new System.Drawing.Size(75, 25);
            this.selectDirBtn.TabIndex = 0;
            this.selectDirBtn.Text = "Задать";
            this.selectDirBtn.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.selectDirBtn.UseVisualStyleBackColor = false;
            this.selectDirBtn.Click += new System.EventHandler(this.selectDirBtn_Click);
            // 
            // pathDirTextBox
            // 
            this.pathDirTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pathDirTextBox.BackColor = System.Drawing.Color.SeaShell;
            this.pathDirTextBox.Location = new System.Drawing.Point(3, 4);
            this.pathDirTextBox.Name = "pathDirTextBox";
            this.pathDirTextBox.ReadOnly = true;
            this.pathDirTextBox.Size = new System.Drawing.Size(419, 20);
            this.pathDirTextBox.TabIndex = 1;
            // 
            // SelectDirectory
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.pathDirTextBox);
            this.Controls.Add(this.selectDirBtn);
            this.Name = "SelectDirectory";
            this.Size = new System.Drawing.Size(514, 28);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button selectDirBtn;
        private System.Windows.Forms.TextBox pathDirTextBox;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
