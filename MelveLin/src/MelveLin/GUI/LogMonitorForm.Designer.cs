namespace MelveLin.GUI
{
    partial class LogMonitorForm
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.panel3 = new System.Windows.Forms.Panel();
            this.logList = new Courier.NET.VisualComponents.RennefenListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.LogListMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.копироватьВБуферToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panel4 = new System.Windows.Forms.Panel();
            this.AutoUpdateBox = new System.Windows.Forms.CheckBox();
            this.RefreshBtn = new System.Windows.Forms.Button();
            this.FilterBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.ShowInfoBox = new System.Windows.Forms.CheckBox();
            this.ShowWarningBox = new System.Windows.Forms.CheckBox();
            this.ShowErrorBox = new System.Windows.Forms.CheckBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.AutoScriptLabel = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.AutoScriptTimer = new System.Windows.Forms.Timer(this.components);
            this.groupBox1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.LogListMenu.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.panel3);
            this.groupBox1.Controls.Add(this.panel4);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(843, 282);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Лог приложения";
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.logList);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel3.Location = new System.Drawing.Point(3, 59);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(837, 220);
            this.panel3.TabIndex = 3;
            // 
            // logList
            // 
            this.logList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
            this.logList.ContextMenuStrip = this.LogListMenu;
            this.logList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.logList.EvenBackColor = System.Drawing.Color.Gainsboro;
            this.logList.FullRowSelect = true;
            this.logList.Location = new System.Drawing.Point(0, 0);
            this.logList.Name = "logList";
            this.logList.OddBackColor = System.Drawing.Color.White;
            this.logList.OwnerDraw = true;
            this.logList.SelectedItemColor1 = System.Drawing.Color.Gold;
            this.logList.SelectedItemColor2 = System.Drawing.Color.Yellow;
            this.logList.ShowItemToolTips = true;
            this.logList.Size = new System.Drawing.Size(837, 220);
            this.logList.TabIndex = 2;
            this.logList.UseCompatibleStateImageBehavior = false;
            this.logList.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Время";
            this.columnHeader1.Width = 149;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Тип";
            this.columnHeader2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.columnHeader2.Width = 87;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Событие";
            this.columnHeader3.Width = 586;
            // 
            // LogListMenu
            // 
            this.LogListMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.копироватьВБуферToolStripMenuItem});
            this.LogListMenu.Name = "LogListMenu";
            this.LogListMenu.Size = new System.Drawing.Size(187, 26);
            this.LogListMenu.Opening += new System.ComponentModel.CancelEventHandler(this.LogListMenu_Opening);
            // 
            // копироватьВБуферToolStripMenuItem
            // 
            this.копироватьВБуферToolStripMenuItem.Name = "копироватьВБуферToolStripMenuItem";
            this.копироватьВБуферToolStripMenuItem.Size = new System.Drawing.Size(186, 22);
            this.копироватьВБуферToolStripMenuItem.Text = "Копировать в буфер";
            this.копироватьВБуферToolStripMenuItem.Click += new System.EventHandler(this.копироватьВБуферToolStripMenuItem_Click);
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.AutoUpdateBox);
            this.panel4.Controls.Add(this.RefreshBtn);
            this.panel4.Controls.Add(this.FilterBox);
            this.panel4.Controls.Add(this.label1);
            this.panel4.Controls.Add(this.ShowInfoBox);
            this.panel4.Controls.Add(this.ShowWarningBox);
            this.panel4.Controls.Add(this.ShowErrorBox);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel4.Location = new System.Drawing.Point(3, 16);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(837, 43);
            this.panel4.TabIndex = 4;
            // 
            // AutoUpdateBox
            // 
            this.AutoUpdateBox.Appearance = System.Windows.Forms.Appearance.Button;
            this.AutoUpdateBox.Location = new System.Drawing.Point(362, 3);
            this.AutoUpdateBox.Name = "AutoUpdateBox";
            this.AutoUpdateBox.Size = new System.Drawing.Size(138, 30);
            this.AutoUpdateBox.TabIndex = 6;
            this.AutoUpdateBox.Text = "Автообновление";
            this.AutoUpdateBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.AutoUpdateBox.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.AutoUpdateBox.UseVisualStyleBackColor = true;
            this.AutoUpdateBox.CheckedChanged += new System.EventHandler(this.AutoUpdateBox_CheckedChanged);
            // 
            // RefreshBtn
            // 
            this.RefreshBtn.Location = new System.Drawing.Point(732, 7);
            this.RefreshBtn.Name = "RefreshBtn";
            this.RefreshBtn.Size = new System.Drawing.Size(97, 23);
            this.RefreshBtn.TabIndex = 5;
            this.RefreshBtn.Text = "Обновить";
            this.RefreshBtn.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.RefreshBtn.UseVisualStyleBackColor = true;
            this.RefreshBtn.Click += new System.EventHandler(this.RefreshBtn_Click);
            // 
            // FilterBox
            // 
            this.FilterBox.Location = new System.Drawing.Point(562, 9);
            this.FilterBox.Name = "FilterBox";
            this.FilterBox.Size = new System.Drawing.Size(164, 20);
            this.FilterBox.TabIndex = 4;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(506, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(50, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Фильтр:";
            // 
            // ShowInfoBox
            // 
            this.ShowInfoBox.Appearance = System.Windows.Forms.Appearance.Button;
            this.ShowInfoBox.Checked = true;
            this.ShowInfoBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ShowInfoBox.Location = new System.Drawing.Point(244, 3);
            this.ShowInfoBox.Name = "ShowInfoBox";
            this.ShowInfoBox.Size = new System.Drawing.Size(112, 30);
            this.ShowInfoBox.TabIndex = 2;
            this.ShowInfoBox.Text = "Информация";
            this.ShowInfoBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.ShowInfoBox.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.ShowInfoBox.UseVisualStyleBackColor = true;
            this.ShowInfoBox.Click += new System.EventHandler(this.RefreshBtn_Click);
            // 
            // ShowWarningBox
            // 
            this.ShowWarningBox.Appearance = System.Windows.Forms.Appearance.Button;
            this.ShowWarningBox.Checked = true;
            this.ShowWarningBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ShowWarningBox.Location = new System.Drawing.Point(109, 3);
            this.ShowWarningBox.Name = "ShowWarningBox";
            this.ShowWarningBox.Size = new System.Drawing.Size(129, 30);
            this.ShowWarningBox.TabIndex = 1;
            this.ShowWarningBox.Text = "Предупреждения";
            this.ShowWarningBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.ShowWarningBox.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.ShowWarningBox.UseVisualStyleBackColor = true;
            this.ShowWarningBox.Click += new System.EventHandler(this.RefreshBtn_Click);
            // 
            // ShowErrorBox
            // 
            this.ShowErrorBox.Appearance = System.Windows.Forms.Appearance.Button;
            this.ShowErrorBox.Checked = true;
            this.ShowErrorBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ShowErrorBox.Location = new System.Drawing.Point(9, 3);
            this.ShowErrorBox.Name = "ShowErrorBox";
            this.ShowErrorBox.Size = new System.Drawing.Size(94, 30);
            this.ShowErrorBox.TabIndex = 0;
            this.ShowErrorBox.Text = "Ошибки";
            this.ShowErrorBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.ShowErrorBox.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.ShowErrorBox.UseVisualStyleBackColor = true;
            this.ShowErrorBox.Click += new System.EventHandler(this.RefreshBtn_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.AutoScriptLabel);
            this.panel1.Controls.Add(this.button1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 282);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(843, 38);
            this.panel1.TabIndex = 1;
            // 
            // AutoScriptLabel
            // 
            this.AutoScriptLabel.AutoSize = true;
            this.AutoScriptLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.AutoScriptLabel.ForeColor = System.Drawing.Color.Red;
            this.AutoScriptLabel.Location = new System.Drawing.Point(12, 11);
            this.AutoScriptLabel.Name = "AutoScriptLabel";
            this.AutoScriptLabel.Size = new System.Drawing.Size(144, 13);
            this.AutoScriptLabel.TabIndex = 1;
            this.AutoScriptLabel.Text = "Скрипт автоматизации";
            this.AutoScriptLabel.Visible = false;
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button1.Location = new System.Drawing.Point(734, 6);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(97, 23);
            this.button1.TabIndex = 0;
            this.button1.Text = "Закрыть";
            this.button1.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // timer1
            // 
            this.timer1.Interval = 3000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // AutoScriptTimer
            // 
            this.AutoScriptTimer.Tick += new System.EventHandler(this.AutoScriptTimer_Tick);
            // 
            // LogMonitorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(843, 320);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.panel1);
            this.Name = "LogMonitorForm";
            this.Text = "Утилита просмотра текущего лога приложения";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.LogMonitorForm_FormClosing);
            this.Shown += new System.EventHandler(this.LogMonitorForm_Shown);
            this.groupBox1.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.LogListMenu.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Panel panel3;
        private Courier.NET.VisualComponents.RennefenListView logList;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.CheckBox ShowInfoBox;
        private System.Windows.Forms.CheckBox ShowWarningBox;
        private System.Windows.Forms.CheckBox ShowErrorBox;
        private System.Windows.Forms.Button RefreshBtn;
        private System.Windows.Forms.TextBox FilterBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Timer timer1;
        public System.Windows.Forms.CheckBox AutoUpdateBox;
        private System.Windows.Forms.Timer AutoScriptTimer;
        private System.Windows.Forms.Label AutoScriptLabel;
        private System.Windows.Forms.ContextMenuStrip LogListMenu;
        private System.Windows.Forms.ToolStripMenuItem копироватьВБуферToolStripMenuItem;
    }
}
