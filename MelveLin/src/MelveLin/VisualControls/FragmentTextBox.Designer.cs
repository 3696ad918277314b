namespace MelveLin.VisualControls
{
    partial class FragmentTextBox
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
            this.textBox = new System.Windows.Forms.TextBox();
            this.chooseFragTypeBtn = new System.Windows.Forms.Button();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip( this.components );
            this.текстЦеликомToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.фрагментToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.фрагментToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.фрагментконецToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.поМаскеToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.списокЧерезЗапятуюToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.пустоеЗначениеToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBox
            // 
            this.textBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox.Location = new System.Drawing.Point( 0, 3 );
            this.textBox.Name = "textBox";
            this.textBox.Size = new System.Drawing.Size( 166, 20 );
            this.textBox.TabIndex = 0;
            // 
            // chooseFragTypeBtn
            // 
            this.chooseFragTypeBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chooseFragTypeBtn.Location = new System.Drawing.Point( 172, 1 );
            this.chooseFragTypeBtn.Name = "chooseFragTypeBtn";
            this.chooseFragTypeBtn.Size = new System.Drawing.Size( 25, 23 );
            this.chooseFragTypeBtn.TabIndex = 1;
            this.chooseFragTypeBtn.UseVisualStyleBackColor = true;
            this.chooseFragTypeBtn.Click += new System.EventHandler( this.chooseFragTypeBtn_Click );
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange( new System.Windows.Forms.ToolStripItem[] {
            this.текстЦеликомToolStripMenuItem,
            this.фрагментToolStripMenuItem1,
            this.фрагментToolStripMenuItem,
            this.фрагментконецToolStripMenuItem,
            this.поМаскеToolStripMenuItem,
            this.списокЧерезЗапятуюToolStripMenuItem,
            this.пустоеЗначениеToolStripMenuItem} );
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size( 210, 180 );
            // 
            // текстЦеликомToolStripMenuItem
            // 
            this.текстЦеликомToolStripMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.текстЦеликомToolStripMenuItem.Name = "текстЦеликомToolStripMenuItem";
            this.текстЦеликомToolStripMenuItem.Size = new System.Drawing.Size( 209, 22 );
            this.текстЦеликомToolStripMenuItem.Text = "Строка целиком";
            this.текстЦеликомToolStripMenuItem.Click += new System.EventHandler( this.текстЦеликомToolStripMenuItem_Click );
            // 
            // фрагментToolStripMenuItem1
            // 
            this.фрагментToolStripMenuItem1.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.фрагментToolStripMenuItem1.Name = "фрагментToolStripMenuItem1";
            this.фрагментToolStripMenuItem1.Size = new System.Drawing.Size( 209, 22 );
            this.фрагментToolStripMenuItem1.Text = "Фрагмент";
            this.фрагментToolStripMenuItem1.Click += new System.EventHandler( this.текстЦеликомToolStripMenuItem_Click );
            // 
            // фрагментToolStripMenuItem
            // 
            this.фрагментToolStripMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.фрагментToolStripMenuItem.Name = "фрагментToolStripMenuItem";
            this.фрагментToolStripMenuItem.Size = new System.Drawing.Size( 209, 22 );
            this.фрагментToolStripMenuItem.Text = "Фрагмент (начало)";
            this.фрагментToolStripMenuItem.Click += new System.EventHandler( this.текстЦеликомToolStripMenuItem_Click );
            // 
            // фрагментконецToolStripMenuItem
            // 
            this.фрагментконецToolStripMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.фрагментконецToolStripMenuItem.Name = "фрагментконецToolStripMenuItem";
            this.фрагментконецToolStripMenuItem.Size = new System.Drawing.Size( 209, 22 );
            this.фрагментконецToolStripMenuItem.Text = "Фрагмент (конец)";
            this.фрагментконецToolStripMenuItem.Click += new System.EventHandler( this.текстЦеликомToolStripMenuItem_Click );
            // 
            // поМаскеToolStripMenuItem
            // 
            this.поМаскеToolStripMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.поМаскеToolStripMenuItem.Name = "поМаскеToolStripMenuItem";
            this.поМаскеToolStripMenuItem.Size = new System.Drawing.Size( 209, 22 );
            this.поМаскеToolStripMenuItem.Text = "По маске (LIKE)";
            this.поМаскеToolStripMenuItem.Click += new System.EventHandler( this.текстЦеликомToolStripMenuItem_Click );
            // 
            // списокЧерезЗапятуюToolStripMenuItem
            // 
            this.списокЧерезЗапятуюToolStripMenuItem.Name = "списокЧерезЗапятуюToolStripMenuItem";
            this.списокЧерезЗапятуюToolStripMenuItem.Size = new System.Drawing.Size( 209, 22 );
            this.списокЧерезЗапятуюToolStripMenuItem.Text = "Список через запятую";
            this.списокЧерезЗапятуюToolStripMenuItem.Click += new System.EventHandler( this.текстЦеликомToolStripMenuItem_Click );
            // 
            // пустоеЗначениеToolStripMenuItem
            // 
            this.пустоеЗначениеToolStripMenuItem.Name = "пустоеЗначениеToolStripMenuItem";
            this.пустоеЗначениеToolStripMenuItem.Size = new System.Drawing.Size( 209, 22 );
            this.пустоеЗначениеToolStripMenuItem.Text = "Только пустое значение";
            this.пустоеЗначениеToolStripMenuItem.Click += new System.EventHandler( this.текстЦеликомToolStripMenuItem_Click );
            // 
            // FragmentTextBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add( this.textBox );
            this.Controls.Add( this.chooseFragTypeBtn );
            this.Name = "FragmentTextBox";
            this.Size = new System.Drawing.Size( 200, 28 );
            this.contextMenuStrip1.ResumeLayout( false );
            this.ResumeLayout( false );
            this.PerformLayout();

        }

        #endregion

        public System.Windows.Forms.TextBox textBox;
        private System.Windows.Forms.Button chooseFragTypeBtn;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem текстЦеликомToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem фрагментToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem фрагментконецToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem фрагментToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem поМаскеToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem списокЧерезЗапятуюToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem пустоеЗначениеToolStripMenuItem;
    }
}
