namespace CourierPluginNalogPFR.standard_plugins.nalog534.NpLetter
{
    partial class SelectTargetNOForm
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectTargetNOForm));
            this.RecipientsListView = new Courier.NET.VisualComponents.RennefenListView();
            this.columnHeader1 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader2 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.AddBtn = new System.Windows.Forms.ToolStripButton();
            this.DeleteBtn = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.LoadRcptBtn = new System.Windows.Forms.ToolStripSplitButton();
            this.добавитьКИмеющимсяToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SaveRcptBtn = new System.Windows.Forms.ToolStripButton();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // CancelBtn
            // 
            this.CancelBtn.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(1)))));
            this.CancelBtn.UseCompatibleTextRendering = true;
            // 
            // OKBtn
            // 
            this.OKBtn.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(1)))));
            this.OKBtn.UseCompatibleTextRendering = true;
            // 
            // RecipientsListView
            // 
            this.RecipientsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this.RecipientsListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.RecipientsListView.EvenBackColor = System.Drawing.Color.Gainsboro;
            this.RecipientsListView.FullRowSelect = true;
            this.RecipientsListView.Location = new System.Drawing.Point(0, 25);
            this.RecipientsListView.Name = "RecipientsListView";
            this.RecipientsListView.OddBackColor = System.Drawing.Color.White;
            this.RecipientsListView.OwnerDraw = true;
            this.RecipientsListView.SelectedItemColor1 = System.Drawing.Color.Gold;
            this.RecipientsListView.SelectedItemColor2 = System.Drawing.Color.Yellow;
            this.RecipientsListView.Size = new System.Drawing.Size(556, 280);
            this.RecipientsListView.TabIndex = 3;
            this.RecipientsListView.UseCompatibleStateImageBehavior = false;
            this.RecipientsListView.View = System.Windows.Forms.View.Details;
            this.RecipientsListView.SelectedIndexChanged += new System.EventHandler(this.rennefenListView1_SelectedIndexChanged);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Код НО";
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Наименование";
            this.columnHeader2.Width = 470;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.AddBtn,
            this.DeleteBtn,
            this.toolStripSeparator1,
            this.LoadRcptBtn,
            this.SaveRcptBtn});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(556, 25);
            this.toolStrip1.TabIndex = 4;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // AddBtn
            // 
            this.AddBtn.Image = ((System.Drawing.Image)(resources.GetObject("AddBtn.Image")));
            this.AddBtn.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.AddBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.AddBtn.Name = "AddBtn";
            this.AddBtn.Size = new System.Drawing.Size(79, 22);
            this.AddBtn.Text = "Добавить";
            this.AddBtn.Click += new System.EventHandler(this.AddBtn_Click);
            // 
            // DeleteBtn
            // 
            this.DeleteBtn.Enabled = false;
            this.DeleteBtn.Image = ((System.Drawing.Image)(resources.GetObject("DeleteBtn.Image")));
            this.DeleteBtn.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.DeleteBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.DeleteBtn.Name = "DeleteBtn";
            this.DeleteBtn.Size = new System.Drawing.Size(71, 22);
            this.DeleteBtn.Text = "Удалить";
            this.DeleteBtn.Click += new System.EventHandler(this.DeleteBtn_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // LoadRcptBtn
            // 
            this.LoadRcptBtn.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.добавитьКИмеющимсяToolStripMenuItem});
            this.LoadRcptBtn.Image = ((System.Drawing.Image)(resources.GetObject("LoadRcptBtn.Image")));
            this.LoadRcptBtn.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.LoadRcptBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.LoadRcptBtn.Name = "LoadRcptBtn";
            this.LoadRcptBtn.Size = new System.Drawing.Size(135, 22);
            this.LoadRcptBtn.Text = "Загрузить список";
            this.LoadRcptBtn.ButtonClick += new System.EventHandler(this.LoadRcptBtn_Click);
            // 
            // добавитьКИмеющимсяToolStripMenuItem
            // 
            this.добавитьКИмеющимсяToolStripMenuItem.Name = "добавитьКИмеющимсяToolStripMenuItem";
            this.добавитьКИмеющимсяToolStripMenuItem.Size = new System.Drawing.Size(209, 22);
            this.добавитьКИмеющимсяToolStripMenuItem.Text = "Добавить к имеющимся";
            this.добавитьКИмеющимсяToolStripMenuItem.Click += new System.EventHandler(this.добавитьКИмеющимсяToolStripMenuItem_Click);
            // 
            // SaveRcptBtn
            // 
            this.SaveRcptBtn.Image = ((System.Drawing.Image)(resources.GetObject("SaveRcptBtn.Image")));
            this.SaveRcptBtn.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.SaveRcptBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.SaveRcptBtn.Name = "SaveRcptBtn";
            this.SaveRcptBtn.Size = new System.Drawing.Size(127, 22);
            this.SaveRcptBtn.Text = "Сохранить список";
            this.SaveRcptBtn.Click += new System.EventHandler(this.SaveRcptBtn_Click);
            // 
            // SelectTargetNOForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(556, 351);
            this.Controls.Add(this.RecipientsListView);
            this.Controls.Add(this.toolStrip1);
            this.Name = "SelectTargetNOForm";
            this.Text = "Выбор НО-получателей";
            this.Controls.SetChildIndex(this.toolStrip1, 0);
            this.Controls.SetChildIndex(this.RecipientsListView, 0);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        public Courier.NET.VisualComponents.RennefenListView RecipientsListView;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton AddBtn;
        private System.Windows.Forms.ToolStripButton DeleteBtn;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton SaveRcptBtn;
        private System.Windows.Forms.ToolStripSplitButton LoadRcptBtn;
        private System.Windows.Forms.ToolStripMenuItem добавитьКИмеющимсяToolStripMenuItem;
    }
}
