namespace MelveLin
{
    partial class SQLUtilForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SQLUtilForm));
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Таблицы");
            System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("Представления");
            System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("База данных", new System.Windows.Forms.TreeNode[] {
            treeNode1,
            treeNode2});
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.openSQLBtn = new System.Windows.Forms.ToolStripButton();
            this.saveSQLBtn = new System.Windows.Forms.ToolStripButton();
            this.execSQLBtn = new System.Windows.Forms.ToolStripSplitButton();
            this.исполнитьКакSELECTToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.исполнитьКакЗапросНаМодификациюToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ignoreErrorsBtn = new System.Windows.Forms.ToolStripButton();
            this.utilBtn = new System.Windows.Forms.ToolStripDropDownButton();
            this.utilScriptItem = new System.Windows.Forms.ToolStripMenuItem();
            this.warnLabel2 = new System.Windows.Forms.Label();
            this.warnLabel1 = new System.Windows.Forms.Label();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.dbStructTree = new System.Windows.Forms.TreeView();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.SELECTToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SELECTTOP100ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.sqlScriptBox = new System.Windows.Forms.TextBox();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.logBox = new System.Windows.Forms.RichTextBox();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.dbGrid = new System.Windows.Forms.DataGridView();
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.TimeoutDropdownBtn = new System.Windows.Forms.ToolStripDropDownButton();
            this.секундToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.секундToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.секундToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.секунд1ЧасToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dbGrid)).BeginInit();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openSQLBtn,
            this.saveSQLBtn,
            this.execSQLBtn,
            this.ignoreErrorsBtn,
            this.utilBtn,
            this.TimeoutDropdownBtn});
            this.toolStrip1.Location = new System.Drawing.Point(3, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(757, 25);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // openSQLBtn
            // 
            this.openSQLBtn.Image = ((System.Drawing.Image)(resources.GetObject("openSQLBtn.Image")));
            this.openSQLBtn.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.openSQLBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.openSQLBtn.Name = "openSQLBtn";
            this.openSQLBtn.Size = new System.Drawing.Size(74, 22);
            this.openSQLBtn.Text = "Открыть";
            this.openSQLBtn.Click += new System.EventHandler(this.openSQLBtn_Click);
            // 
            // saveSQLBtn
            // 
            this.saveSQLBtn.Image = ((System.Drawing.Image)(resources.GetObject("saveSQLBtn.Image")));
            this.saveSQLBtn.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.saveSQLBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.saveSQLBtn.Name = "saveSQLBtn";
            this.saveSQLBtn.Size = new System.Drawing.Size(85, 22);
            this.saveSQLBtn.Text = "Сохранить";
            this.saveSQLBtn.Click += new System.EventHandler(this.saveSQLBtn_Click);
            // 
            // execSQLBtn
            // 
            this.execSQLBtn.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.исполнитьКакSELECTToolStripMenuItem,
            this.исполнитьКакЗапросНаМодификациюToolStripMenuItem});
            this.execSQLBtn.Image = ((System.Drawing.Image)(resources.GetObject("execSQLBtn.Image")));
            this.execSQLBtn.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.execSQLBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.execSQLBtn.Name = "execSQLBtn";
            this.execSQLBtn.Size = new System.Drawing.Size(141, 22);
            this.execSQLBtn.Text = "Исполнить скрипт";
            this.execSQLBtn.ButtonClick += new System.EventHandler(this.execSQLBtn_Click);
            // 
            // исполнитьКакSELECTToolStripMenuItem
            // 
            this.исполнитьКакSELECTToolStripMenuItem.Name = "исполнитьКакSELECTToolStripMenuItem";
            this.исполнитьКакSELECTToolStripMenuItem.Size = new System.Drawing.Size(297, 22);
            this.исполнитьКакSELECTToolStripMenuItem.Text = "Исполнить как SELECT";
            this.исполнитьКакSELECTToolStripMenuItem.Click += new System.EventHandler(this.исполнитьКакSELECTToolStripMenuItem_Click);
            // 
            // исполнитьКакЗапросНаМодификациюToolStripMenuItem
            // 
            this.исполнитьКакЗапросНаМодификациюToolStripMenuItem.Name = "исполнитьКакЗапросНаМодификациюToolStripMenuItem";
            this.исполнитьКакЗапросНаМодификациюToolStripMenuItem.Size = new System.Drawing.Size(297, 22);
            this.исполнитьКакЗапросНаМодификациюToolStripMenuItem.Text = "Исполнить как запрос на модификацию";
            this.исполнитьКакЗапросНаМодификациюToolStripMenuItem.Click += new System.EventHandler(this.исполнитьКакЗапросНаМодификациюToolStripMenuItem_Click);
            // 
            // ignoreErrorsBtn
            // 
            this.ignoreErrorsBtn.CheckOnClick = true;
            this.ignoreErrorsBtn.Image = ((System.Drawing.Image)(resources.GetObject("ignoreErrorsBtn.Image")));
            this.ignoreErrorsBtn.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.ignoreErrorsBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ignoreErrorsBtn.Name = "ignoreErrorsBtn";
            this.ignoreErrorsBtn.Size = new System.Drawing.Size(154, 22);
            this.ignoreErrorsBtn.Text = "Игнорировать ошибки";
            this.ignoreErrorsBtn.CheckedChanged += new System.EventHandler(this.ignoreErrorsBtn_CheckedChanged);
            // 
            // utilBtn
            // 
            this.utilBtn.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.utilScriptItem});
            this.utilBtn.Image = ((System.Drawing.Image)(resources.GetObject("utilBtn.Image")));
            this.utilBtn.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.utilBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.utilBtn.Name = "utilBtn";
            this.utilBtn.Size = new System.Drawing.Size(142, 22);
            this.utilBtn.Text = "Полезные скрипты";
            // 
            // utilScriptItem
            // 
            this.utilScriptItem.Name = "utilScriptItem";
            this.utilScriptItem.Size = new System.Drawing.Size(256, 22);
            this.utilScriptItem.Tag = "DBVERSION";
            this.utilScriptItem.Text = "Получение версии структуры БД";
            this.utilScriptItem.Click += new System.EventHandler(this.utilScriptItem_Click);
            // 
            // warnLabel2
            // 
            this.warnLabel2.BackColor = System.Drawing.Color.Gold;
            this.warnLabel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.warnLabel2.ForeColor = System.Drawing.Color.Red;
            this.warnLabel2.Location = new System.Drawing.Point(0, 37);
            this.warnLabel2.Name = "warnLabel2";
            this.warnLabel2.Size = new System.Drawing.Size(769, 17);
            this.warnLabel2.TabIndex = 4;
            this.warnLabel2.Text = "Используйте опцию игнорирования ошибок только после консультации со Службой Поддержки!";
            this.warnLabel2.Visible = false;
            // 
            // warnLabel1
            // 
            this.warnLabel1.BackColor = System.Drawing.Color.Gold;
            this.warnLabel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.warnLabel1.Location = new System.Drawing.Point(0, 0);
            this.warnLabel1.Name = "warnLabel1";
            this.warnLabel1.Size = new System.Drawing.Size(769, 37);
            this.warnLabel1.TabIndex = 3;
            this.warnLabel1.Text = resources.GetString("warnLabel1.Text");
            this.warnLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.Location = new System.Drawing.Point(0, 54);
            this.splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.dbStructTree);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.splitContainer1);
            this.splitContainer2.Size = new System.Drawing.Size(769, 340);
            this.splitContainer2.SplitterDistance = 186;
            this.splitContainer2.TabIndex = 5;
            // 
            // dbStructTree
            // 
            this.dbStructTree.ContextMenuStrip = this.contextMenuStrip1;
            this.dbStructTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dbStructTree.Location = new System.Drawing.Point(0, 0);
            this.dbStructTree.Name = "dbStructTree";
            treeNode1.Name = "Node1";
            treeNode1.Text = "Таблицы";
            treeNode2.Name = "Node2";
            treeNode2.Text = "Представления";
            treeNode3.Name = "Node0";
            treeNode3.Text = "База данных";
            this.dbStructTree.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode3});
            this.dbStructTree.Size = new System.Drawing.Size(186, 340);
            this.dbStructTree.TabIndex = 0;
            this.dbStructTree.DoubleClick += new System.EventHandler(this.dbStructTree_DoubleClick);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.SELECTToolStripMenuItem,
            this.SELECTTOP100ToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(252, 48);
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // SELECTToolStripMenuItem
            // 
            this.SELECTToolStripMenuItem.Name = "SELECTToolStripMenuItem";
            this.SELECTToolStripMenuItem.Size = new System.Drawing.Size(251, 22);
            this.SELECTToolStripMenuItem.Text = "Сгенерировать SELECT";
            this.SELECTToolStripMenuItem.Click += new System.EventHandler(this.SELECTToolStripMenuItem_Click);
            // 
            // SELECTTOP100ToolStripMenuItem
            // 
            this.SELECTTOP100ToolStripMenuItem.Name = "SELECTTOP100ToolStripMenuItem";
            this.SELECTTOP100ToolStripMenuItem.Size = new System.Drawing.Size(251, 22);
            this.SELECTTOP100ToolStripMenuItem.Text = "Сгенерировать SELECT TOP(100)";
            this.SELECTTOP100ToolStripMenuItem.Click += new System.EventHandler(this.SELECTTOP100ToolStripMenuItem_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.sqlScriptBox);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.tabControl1);
            this.splitContainer1.Size = new System.Drawing.Size(579, 340);
            this.splitContainer1.SplitterDistance = 176;
            this.splitContainer1.TabIndex = 2;
            // 
            // sqlScriptBox
            // 
            this.sqlScriptBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sqlScriptBox.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.sqlScriptBox.Location = new System.Drawing.Point(0, 0);
            this.sqlScriptBox.Multiline = true;
            this.sqlScriptBox.Name = "sqlScriptBox";
            this.sqlScriptBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.sqlScriptBox.Size = new System.Drawing.Size(579, 176);
            this.sqlScriptBox.TabIndex = 0;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(579, 160);
            this.tabControl1.TabIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.logBox);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(571, 134);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Лог исполнения скрипта";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // logBox
            // 
            this.logBox.BackColor = System.Drawing.Color.White;
            this.logBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.logBox.Location = new System.Drawing.Point(3, 3);
            this.logBox.Name = "logBox";
            this.logBox.ReadOnly = true;
            this.logBox.Size = new System.Drawing.Size(565, 128);
            this.logBox.TabIndex = 0;
            this.logBox.Text = "";
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.dbGrid);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(540, 134);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Результаты выборки";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // dbGrid
            // 
            this.dbGrid.AllowUserToAddRows = false;
            this.dbGrid.AllowUserToDeleteRows = false;
            this.dbGrid.AllowUserToResizeRows = false;
            this.dbGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.DisplayedCellsExceptHeader;
            this.dbGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dbGrid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.dbGrid.Location = new System.Drawing.Point(3, 3);
            this.dbGrid.Name = "dbGrid";
            this.dbGrid.ShowCellErrors = false;
            this.dbGrid.Size = new System.Drawing.Size(534, 128);
            this.dbGrid.TabIndex = 0;
            this.dbGrid.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dbGrid_CellDoubleClick);
            this.dbGrid.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dbGrid_DataError);
            // 
            // toolStripContainer1
            // 
            // 
            // toolStripContainer1.ContentPanel
            // 
            this.toolStripContainer1.ContentPanel.AutoScroll = true;
            this.toolStripContainer1.ContentPanel.Controls.Add(this.splitContainer2);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.warnLabel2);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.warnLabel1);
            this.toolStripContainer1.ContentPanel.Size = new System.Drawing.Size(769, 394);
            this.toolStripContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainer1.Location = new System.Drawing.Point(0, 0);
            this.toolStripContainer1.Name = "toolStripContainer1";
            this.toolStripContainer1.Size = new System.Drawing.Size(769, 419);
            this.toolStripContainer1.TabIndex = 6;
            this.toolStripContainer1.Text = "toolStripContainer1";
            // 
            // toolStripContainer1.TopToolStripPanel
            // 
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);
            // 
            // TimeoutDropdownBtn
            // 
            this.TimeoutDropdownBtn.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.секундToolStripMenuItem,
            this.секундToolStripMenuItem1,
            this.секундToolStripMenuItem2,
            this.секунд1ЧасToolStripMenuItem});
            this.TimeoutDropdownBtn.Image = ((System.Drawing.Image)(resources.GetObject("TimeoutDropdownBtn.Image")));
            this.TimeoutDropdownBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.TimeoutDropdownBtn.Name = "TimeoutDropdownBtn";
            this.TimeoutDropdownBtn.Size = new System.Drawing.Size(118, 22);
            this.TimeoutDropdownBtn.Text = "Таймаут 60 сек";
            // 
            // секундToolStripMenuItem
            // 
            this.секундToolStripMenuItem.Name = "секундToolStripMenuItem";
            this.секундToolStripMenuItem.Size = new System.Drawing.Size(181, 22);
            this.секундToolStripMenuItem.Tag = "60";
            this.секундToolStripMenuItem.Text = "60 секунд";
            this.секундToolStripMenuItem.Click += new System.EventHandler(this.секундToolStripMenuItem_Click);
            // 
            // секундToolStripMenuItem1
            // 
            this.секундToolStripMenuItem1.Name = "секундToolStripMenuItem1";
            this.секундToolStripMenuItem1.Size = new System.Drawing.Size(181, 22);
            this.секундToolStripMenuItem1.Tag = "300";
            this.секундToolStripMenuItem1.Text = "300 секунд (5 мин)";
            this.секундToolStripMenuItem1.Click += new System.EventHandler(this.секундToolStripMenuItem_Click);
            // 
            // секундToolStripMenuItem2
            // 
            this.секундToolStripMenuItem2.Name = "секундToolStripMenuItem2";
            this.секундToolStripMenuItem2.Size = new System.Drawing.Size(181, 22);
            this.секундToolStripMenuItem2.Tag = "600";
            this.секундToolStripMenuItem2.Text = "600 секунд (10 мин)";
            this.секундToolStripMenuItem2.Click += new System.EventHandler(this.секундToolStripMenuItem_Click);
            // 
            // секунд1ЧасToolStripMenuItem
            // 
            this.секунд1ЧасToolStripMenuItem.Name = "секунд1ЧасToolStripMenuItem";
            this.секунд1ЧасToolStripMenuItem.Size = new System.Drawing.Size(181, 22);
            this.секунд1ЧасToolStripMenuItem.Tag = "3600";
            this.секунд1ЧасToolStripMenuItem.Text = "3600 секунд (1 час)";
            this.секунд1ЧасToolStripMenuItem.Click += new System.EventHandler(this.секундToolStripMenuItem_Click);
            // 
            // SQLUtilForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(769, 419);
            this.Controls.Add(this.toolStripContainer1);
            this.Name = "SQLUtilForm";
            this.Text = "Утилита работы с БД";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SQLUtilForm_FormClosed);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dbGrid)).EndInit();
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton openSQLBtn;
        private System.Windows.Forms.ToolStripButton saveSQLBtn;
        private System.Windows.Forms.ToolStripButton ignoreErrorsBtn;
        private System.Windows.Forms.ToolStripDropDownButton utilBtn;
        private System.Windows.Forms.ToolStripMenuItem utilScriptItem;
        private System.Windows.Forms.Label warnLabel2;
        private System.Windows.Forms.Label warnLabel1;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.TreeView dbStructTree;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TextBox sqlScriptBox;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.RichTextBox logBox;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.DataGridView dbGrid;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem SELECTToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem SELECTTOP100ToolStripMenuItem;
        private System.Windows.Forms.ToolStripSplitButton execSQLBtn;
        private System.Windows.Forms.ToolStripMenuItem исполнитьКакSELECTToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem исполнитьКакЗапросНаМодификациюToolStripMenuItem;
        private System.Windows.Forms.ToolStripContainer toolStripContainer1;
        private System.Windows.Forms.ToolStripDropDownButton TimeoutDropdownBtn;
        private System.Windows.Forms.ToolStripMenuItem секундToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem секундToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem секундToolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem секунд1ЧасToolStripMenuItem;
    }
}
