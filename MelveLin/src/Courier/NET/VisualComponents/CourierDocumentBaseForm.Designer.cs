namespace Courier.NET.VisualComponents
{
	partial class CourierDocumentBaseForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.toolBar = new System.Windows.Forms.ToolStrip();
			this.checkBtn = new System.Windows.Forms.ToolStripButton();
			this.previewBtn = new System.Windows.Forms.ToolStripButton();
			this.saveBtn = new System.Windows.Forms.ToolStripButton();
			this.loadBtn = new System.Windows.Forms.ToolStripButton();
			this.templatesBtn = new System.Windows.Forms.ToolStripDropDownButton();
			this.открытьШаблонToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.сохранитьКакШаблонToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.panel1 = new System.Windows.Forms.Panel();
			this.F12HintLabel = new System.Windows.Forms.Label();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.toolBar.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolBar
			// 
			this.toolBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.checkBtn,
			this.previewBtn,
			this.saveBtn,
			this.loadBtn,
			this.templatesBtn});
			this.toolBar.Location = new System.Drawing.Point(0, 0);
			this.toolBar.Name = "toolBar";
			this.toolBar.Size = new System.Drawing.Size(748, 25);
			this.toolBar.TabIndex = 0;
			this.checkBtn.Name = "checkBtn";
			this.checkBtn.Text = "Проверить";
			this.checkBtn.Click += new System.EventHandler(this.checkBtn_Click);
			this.previewBtn.Name = "previewBtn";
			this.previewBtn.Text = "Просмотр";
			this.previewBtn.Click += new System.EventHandler(this.previewBtn_Click);
			this.saveBtn.Name = "saveBtn";
			this.saveBtn.Text = "Сохранить в файл";
			this.saveBtn.Click += new System.EventHandler(this.saveBtn_Click);
			this.loadBtn.Name = "loadBtn";
			this.loadBtn.Text = "Загрузить из файла";
			this.loadBtn.Click += new System.EventHandler(this.loadBtn_Click);
			this.templatesBtn.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.открытьШаблонToolStripMenuItem,
			this.сохранитьКакШаблонToolStripMenuItem});
			this.templatesBtn.Name = "templatesBtn";
			this.templatesBtn.Text = "Шаблоны";
			this.открытьШаблонToolStripMenuItem.Name = "открытьШаблонToolStripMenuItem";
			this.открытьШаблонToolStripMenuItem.Text = "Открыть шаблон";
			this.открытьШаблонToolStripMenuItem.Click += new System.EventHandler(this.openTemplate_Click);
			this.сохранитьКакШаблонToolStripMenuItem.Name = "сохранитьКакШаблонToolStripMenuItem";
			this.сохранитьКакШаблонToolStripMenuItem.Text = "Сохранить как шаблон";
			this.сохранитьКакШаблонToolStripMenuItem.Click += new System.EventHandler(this.saveTemplate_Click);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.F12HintLabel);
			this.panel1.Controls.Add(this.okButton);
			this.panel1.Controls.Add(this.cancelButton);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(0, 380);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(748, 69);
			this.panel1.TabIndex = 100;
			// 
			// F12HintLabel
			// 
			this.F12HintLabel.AutoSize = true;
			this.F12HintLabel.Location = new System.Drawing.Point(243, 46);
			this.F12HintLabel.Name = "F12HintLabel";
			this.F12HintLabel.Text = "F12 - проверить форму";
			// 
			// okButton
			// 
			this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.okButton.Location = new System.Drawing.Point(580, 12);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 25);
			this.okButton.TabIndex = 101;
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelButton.Location = new System.Drawing.Point(662, 12);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 25);
			this.cancelButton.TabIndex = 102;
			this.cancelButton.Text = "Отмена";
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// CourierDocumentBaseForm
			// 
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(748, 449);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.toolBar);
			this.Name = "CourierDocumentBaseForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.toolBar.ResumeLayout(false);
			this.toolBar.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		protected System.Windows.Forms.ToolStrip toolBar;
		protected System.Windows.Forms.ToolStripButton checkBtn;
		protected System.Windows.Forms.ToolStripButton previewBtn;
		protected System.Windows.Forms.ToolStripButton saveBtn;
		protected System.Windows.Forms.ToolStripButton loadBtn;
		protected System.Windows.Forms.ToolStripDropDownButton templatesBtn;
		protected System.Windows.Forms.ToolStripMenuItem открытьШаблонToolStripMenuItem;
		protected System.Windows.Forms.ToolStripMenuItem сохранитьКакШаблонToolStripMenuItem;
		protected System.Windows.Forms.Panel panel1;
		protected System.Windows.Forms.Label F12HintLabel;
		protected System.Windows.Forms.Button okButton;
		protected System.Windows.Forms.Button cancelButton;
	}
}
