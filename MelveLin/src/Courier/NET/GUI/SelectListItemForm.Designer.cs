namespace Courier.NET.GUI
{
	partial class SelectListItemForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.list = new System.Windows.Forms.ListView();
			this.panel1 = new System.Windows.Forms.Panel();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.viewButton = new System.Windows.Forms.Button();
			this.searchPanel = new System.Windows.Forms.Panel();
			this.linkLabel1 = new System.Windows.Forms.LinkLabel();
			this.linkLabel2 = new System.Windows.Forms.LinkLabel();
			this.SearchLabel = new System.Windows.Forms.Label();
			this.searchTextBox = new System.Windows.Forms.TextBox();
			this.sbpanel = new System.Windows.Forms.Panel();
			this.SelectAllBtn = new System.Windows.Forms.Button();
			this.DeselectAllBtn = new System.Windows.Forms.Button();
			this.panel1.SuspendLayout();
			this.searchPanel.SuspendLayout();
			this.sbpanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// list
			// 
			this.list.Dock = System.Windows.Forms.DockStyle.Fill;
			this.list.FullRowSelect = true;
			this.list.GridLines = true;
			this.list.HideSelection = false;
			this.list.Location = new System.Drawing.Point(0, 35);
			this.list.MultiSelect = false;
			this.list.Name = "list";
			this.list.Size = new System.Drawing.Size(584, 284);
			this.list.TabIndex = 1;
			this.list.UseCompatibleStateImageBehavior = false;
			this.list.View = System.Windows.Forms.View.Details;
			this.list.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.list_ColumnClick);
			this.list.DoubleClick += new System.EventHandler(this.list_DoubleClick);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.viewButton);
			this.panel1.Controls.Add(this.okButton);
			this.panel1.Controls.Add(this.cancelButton);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(0, 319);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(584, 43);
			this.panel1.TabIndex = 2;
			// 
			// viewButton
			// 
			this.viewButton.Location = new System.Drawing.Point(10, 10);
			this.viewButton.Name = "viewButton";
			this.viewButton.Size = new System.Drawing.Size(100, 23);
			this.viewButton.TabIndex = 2;
			this.viewButton.Text = "Просмотр";
			this.viewButton.Visible = false;
			// 
			// okButton
			// 
			this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.okButton.Location = new System.Drawing.Point(396, 10);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(86, 23);
			this.okButton.TabIndex = 0;
			this.okButton.Text = "Выбрать";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(488, 10);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(86, 23);
			this.cancelButton.TabIndex = 1;
			this.cancelButton.Text = "Отмена";
			// 
			// searchPanel
			// 
			this.searchPanel.Controls.Add(this.linkLabel1);
			this.searchPanel.Controls.Add(this.linkLabel2);
			this.searchPanel.Controls.Add(this.SearchLabel);
			this.searchPanel.Controls.Add(this.searchTextBox);
			this.searchPanel.Controls.Add(this.sbpanel);
			this.searchPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.searchPanel.Location = new System.Drawing.Point(0, 0);
			this.searchPanel.Name = "searchPanel";
			this.searchPanel.Size = new System.Drawing.Size(584, 35);
			this.searchPanel.TabIndex = 0;
			// 
			// linkLabel1
			// 
			this.linkLabel1.AutoSize = true;
			this.linkLabel1.Location = new System.Drawing.Point(10, 9);
			this.linkLabel1.Name = "linkLabel1";
			this.linkLabel1.Size = new System.Drawing.Size(13, 13);
			this.linkLabel1.TabIndex = 0;
			this.linkLabel1.TabStop = true;
			this.linkLabel1.Text = "+";
			this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.checkAll_LinkClicked);
			// 
			// linkLabel2
			// 
			this.linkLabel2.AutoSize = true;
			this.linkLabel2.Location = new System.Drawing.Point(35, 9);
			this.linkLabel2.Name = "linkLabel2";
			this.linkLabel2.Size = new System.Drawing.Size(10, 13);
			this.linkLabel2.TabIndex = 1;
			this.linkLabel2.TabStop = true;
			this.linkLabel2.Text = "-";
			this.linkLabel2.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.uncheckAll_LinkClicked);
			// 
			// SearchLabel
			// 
			this.SearchLabel.AutoSize = true;
			this.SearchLabel.Location = new System.Drawing.Point(55, 12);
			this.SearchLabel.Name = "SearchLabel";
			this.SearchLabel.Size = new System.Drawing.Size(42, 13);
			this.SearchLabel.TabIndex = 2;
			this.SearchLabel.Text = "Поиск:";
			// 
			// searchTextBox
			// 
			this.searchTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.searchTextBox.Location = new System.Drawing.Point(103, 9);
			this.searchTextBox.Name = "searchTextBox";
			this.searchTextBox.Size = new System.Drawing.Size(400, 20);
			this.searchTextBox.TabIndex = 3;
			this.searchTextBox.TextChanged += new System.EventHandler(this.searchTextBox_TextChanged);
			// 
			// sbpanel
			// 
			this.sbpanel.Controls.Add(this.SelectAllBtn);
			this.sbpanel.Controls.Add(this.DeselectAllBtn);
			this.sbpanel.Dock = System.Windows.Forms.DockStyle.Right;
			this.sbpanel.Location = new System.Drawing.Point(512, 0);
			this.sbpanel.Name = "sbpanel";
			this.sbpanel.Size = new System.Drawing.Size(72, 35);
			this.sbpanel.TabIndex = 4;
			// 
			// SelectAllBtn
			// 
			this.SelectAllBtn.Location = new System.Drawing.Point(6, 6);
			this.SelectAllBtn.Name = "SelectAllBtn";
			this.SelectAllBtn.Size = new System.Drawing.Size(28, 23);
			this.SelectAllBtn.TabIndex = 0;
			this.SelectAllBtn.Text = "+";
			this.SelectAllBtn.Click += new System.EventHandler(this.SelectAllBtn_Click);
			// 
			// DeselectAllBtn
			// 
			this.DeselectAllBtn.Location = new System.Drawing.Point(38, 6);
			this.DeselectAllBtn.Name = "DeselectAllBtn";
			this.DeselectAllBtn.Size = new System.Drawing.Size(28, 23);
			this.DeselectAllBtn.TabIndex = 1;
			this.DeselectAllBtn.Text = "-";
			this.DeselectAllBtn.Click += new System.EventHandler(this.DeselectAllBtn_Click);
			// 
			// SelectListItemForm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(584, 362);
			this.Controls.Add(this.list);
			this.Controls.Add(this.searchPanel);
			this.Controls.Add(this.panel1);
			this.MinimizeBox = false;
			this.Name = "SelectListItemForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Выберите элемент списка";
			this.panel1.ResumeLayout(false);
			this.searchPanel.ResumeLayout(false);
			this.searchPanel.PerformLayout();
			this.sbpanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		public System.Windows.Forms.ListView list;
		public System.Windows.Forms.Panel panel1;
		public System.Windows.Forms.Button okButton;
		public System.Windows.Forms.Button cancelButton;
		public System.Windows.Forms.Button viewButton;
		protected System.Windows.Forms.Panel searchPanel;
		protected System.Windows.Forms.LinkLabel linkLabel1;
		protected System.Windows.Forms.LinkLabel linkLabel2;
		protected System.Windows.Forms.Label SearchLabel;
		protected System.Windows.Forms.TextBox searchTextBox;
		protected System.Windows.Forms.Panel sbpanel;
		protected System.Windows.Forms.Button SelectAllBtn;
		protected System.Windows.Forms.Button DeselectAllBtn;
	}
}
