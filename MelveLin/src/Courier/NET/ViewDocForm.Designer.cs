namespace Courier.NET
{
    partial class ViewDocForm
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
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.WebBrowser = new System.Windows.Forms.WebBrowser();
            this.navigatinPanel = new System.Windows.Forms.Panel();
            this.lastPageBtn = new System.Windows.Forms.Button();
            this.firstPageBtn = new System.Windows.Forms.Button();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.fvrdBtn = new System.Windows.Forms.Button();
            this.backBtn = new System.Windows.Forms.Button();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.PrintBtn = new System.Windows.Forms.ToolStripSplitButton();
            this.предпросмотрПечатиToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PDFButton = new System.Windows.Forms.ToolStripButton();
            this.BrowserBtn = new System.Windows.Forms.ToolStripButton();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.navigatinPanel.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripContainer1
            // 
            // 
            // toolStripContainer1.ContentPanel
            // 
            this.toolStripContainer1.ContentPanel.Controls.Add(this.WebBrowser);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.navigatinPanel);
            this.toolStripContainer1.ContentPanel.Size = new System.Drawing.Size(825, 812);
            this.toolStripContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainer1.Location = new System.Drawing.Point(0, 0);
            this.toolStripContainer1.Name = "toolStripContainer1";
            this.toolStripContainer1.Size = new System.Drawing.Size(825, 837);
            this.toolStripContainer1.TabIndex = 0;
            this.toolStripContainer1.Text = "toolStripContainer1";
            // 
            // toolStripContainer1.TopToolStripPanel
            // 
            this.toolStripContainer1.TopToolStripPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);
            // 
            // WebBrowser
            // 
            this.WebBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.WebBrowser.Location = new System.Drawing.Point(0, 46);
            this.WebBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.WebBrowser.Name = "WebBrowser";
            this.WebBrowser.ScriptErrorsSuppressed = true;
            this.WebBrowser.Size = new System.Drawing.Size(825, 766);
            this.WebBrowser.TabIndex = 1;
            this.WebBrowser.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.WebBrowser_Navigating);
            // 
            // navigatinPanel
            // 
            this.navigatinPanel.Controls.Add(this.lastPageBtn);
            this.navigatinPanel.Controls.Add(this.firstPageBtn);
            this.navigatinPanel.Controls.Add(this.comboBox1);
            this.navigatinPanel.Controls.Add(this.fvrdBtn);
            this.navigatinPanel.Controls.Add(this.backBtn);
            this.navigatinPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.navigatinPanel.Location = new System.Drawing.Point(0, 0);
            this.navigatinPanel.Name = "navigatinPanel";
            this.navigatinPanel.Size = new System.Drawing.Size(825, 46);
            this.navigatinPanel.TabIndex = 2;
            this.navigatinPanel.Visible = false;
            // 
            // lastPageBtn
            // 
            this.lastPageBtn.Location = new System.Drawing.Point(150, 11);
            this.lastPageBtn.Name = "lastPageBtn";
            this.lastPageBtn.Size = new System.Drawing.Size(25, 25);
            this.lastPageBtn.TabIndex = 4;
            this.lastPageBtn.Text = "L";
            this.lastPageBtn.UseVisualStyleBackColor = true;
            this.lastPageBtn.Click += new System.EventHandler(this.lastPageBtn_Click);
            // 
            // firstPageBtn
            // 
            this.firstPageBtn.Location = new System.Drawing.Point(13, 12);
            this.firstPageBtn.Name = "firstPageBtn";
            this.firstPageBtn.Size = new System.Drawing.Size(25, 25);
            this.firstPageBtn.TabIndex = 3;
            this.firstPageBtn.Text = "F";
            this.firstPageBtn.UseVisualStyleBackColor = true;
            this.firstPageBtn.Click += new System.EventHandler(this.firstPageBtn_Click);
            // 
            // comboBox1
            // 
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Location = new System.Drawing.Point(232, 15);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(121, 21);
            this.comboBox1.TabIndex = 2;
            this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
            // 
            // fvrdBtn
            // 
            this.fvrdBtn.Location = new System.Drawing.Point(102, 11);
            this.fvrdBtn.Name = "fvrdBtn";
            this.fvrdBtn.Size = new System.Drawing.Size(25, 25);
            this.fvrdBtn.TabIndex = 1;
            this.fvrdBtn.UseVisualStyleBackColor = true;
            this.fvrdBtn.Click += new System.EventHandler(this.fvrdBtn_Click);
            // 
            // backBtn
            // 
            this.backBtn.Location = new System.Drawing.Point(58, 11);
            this.backBtn.Name = "backBtn";
            this.backBtn.Size = new System.Drawing.Size(25, 25);
            this.backBtn.TabIndex = 0;
            this.backBtn.UseVisualStyleBackColor = true;
            this.backBtn.Click += new System.EventHandler(this.backBtn_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.PrintBtn,
            this.PDFButton,
            this.BrowserBtn});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(825, 25);
            this.toolStrip1.Stretch = true;
            this.toolStrip1.TabIndex = 0;
            // 
            // PrintBtn
            // 
            this.PrintBtn.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.предпросмотрПечатиToolStripMenuItem});
            this.PrintBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.PrintBtn.Name = "PrintBtn";
            this.PrintBtn.Size = new System.Drawing.Size(62, 22);
            this.PrintBtn.Text = "Печать";
            this.PrintBtn.ToolTipText = "Распечатывает документ (настройки печати по умолчанию)";
            this.PrintBtn.ButtonClick += new System.EventHandler(this.PrintBtn_Click);
            // 
            // предпросмотрПечатиToolStripMenuItem
            // 
            this.предпросмотрПечатиToolStripMenuItem.Name = "предпросмотрПечатиToolStripMenuItem";
            this.предпросмотрПечатиToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
            this.предпросмотрПечатиToolStripMenuItem.Text = "Предпросмотр печати";
            this.предпросмотрПечатиToolStripMenuItem.Click += new System.EventHandler(this.предпросмотрПечатиToolStripMenuItem_Click);
            // 
            // PDFButton
            // 
            this.PDFButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.PDFButton.Name = "PDFButton";
            this.PDFButton.Size = new System.Drawing.Size(102, 22);
            this.PDFButton.Text = "Сохранить в PDF";
            this.PDFButton.ToolTipText = "Отправляет документ на виртуальный принтер PDF (при наличии установленного)";
            this.PDFButton.Click += new System.EventHandler(this.сохранитьВPDFToolStripMenuItem_Click);
            // 
            // BrowserBtn
            // 
            this.BrowserBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.BrowserBtn.Name = "BrowserBtn";
            this.BrowserBtn.Size = new System.Drawing.Size(120, 22);
            this.BrowserBtn.Text = "Открыть в браузере";
            this.BrowserBtn.ToolTipText = "Открывает документ штатным браузером (можно использовать для нестандартных настр" +
    "оек печати)";
            this.BrowserBtn.Click += new System.EventHandler(this.BrowserBtn_Click);
            // 
            // ViewDocForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(825, 837);
            this.Controls.Add(this.toolStripContainer1);
            this.Name = "ViewDocForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ViewDocForm";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ViewDocForm_FormClosed);
            this.Load += new System.EventHandler(this.ViewDocForm_Load);
            this.Shown += new System.EventHandler(this.ViewDocForm_Shown);
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.navigatinPanel.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ToolStripMenuItem предпросмотрПечатиToolStripMenuItem;
        public System.Windows.Forms.ToolStrip toolStrip1;
        public System.Windows.Forms.ToolStripButton BrowserBtn;
        public System.Windows.Forms.ToolStripSplitButton PrintBtn;
        public System.Windows.Forms.ToolStripContainer toolStripContainer1;
        public System.Windows.Forms.WebBrowser WebBrowser;
        private System.Windows.Forms.Panel navigatinPanel;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.Button fvrdBtn;
        private System.Windows.Forms.Button backBtn;
        private System.Windows.Forms.Button lastPageBtn;
        private System.Windows.Forms.Button firstPageBtn;
        public System.Windows.Forms.ToolStripButton PDFButton;
    }
}
