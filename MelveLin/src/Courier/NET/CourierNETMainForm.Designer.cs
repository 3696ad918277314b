namespace Courier.NET
{
    partial class CourierNETMainForm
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
            this.MainMenu = new System.Windows.Forms.MenuStrip();
            this.MainToolBar = new System.Windows.Forms.ToolStrip();
            this.FindBtn = new System.Windows.Forms.ToolStripButton();
            this.VersionLabel = new System.Windows.Forms.ToolStripLabel();
            this.StatusBar = new System.Windows.Forms.StatusStrip();
            this.StateLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.ProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.FoldersTree = new System.Windows.Forms.TreeView();
            this.WarningsLabel = new System.Windows.Forms.LinkLabel();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.SearchBox = new System.Windows.Forms.TextBox();
            this.SearchLabel = new System.Windows.Forms.Label();
            this.splitContainer3 = new System.Windows.Forms.SplitContainer();
            this.DocList = new System.Windows.Forms.ListView();
            this.DocListMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.DocListLabel = new System.Windows.Forms.Label();
            this.FilterBox = new System.Windows.Forms.GroupBox();
            this.PreviewArea = new System.Windows.Forms.WebBrowser();
            this.imageList16 = new System.Windows.Forms.ImageList(this.components);
            this.imageList24 = new System.Windows.Forms.ImageList(this.components);
            this.imageList32 = new System.Windows.Forms.ImageList(this.components);
            this.stateImageList = new System.Windows.Forms.ImageList(this.components);
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.trayIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.MainToolBar.SuspendLayout();
            this.StatusBar.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.splitContainer3.Panel1.SuspendLayout();
            this.splitContainer3.Panel2.SuspendLayout();
            this.splitContainer3.SuspendLayout();
            this.SuspendLayout();
            // 
            // MainMenu
            // 
            this.MainMenu.Location = new System.Drawing.Point(0, 0);
            this.MainMenu.Name = "MainMenu";
            this.MainMenu.Size = new System.Drawing.Size(1100, 24);
            // 
            // MainToolBar
            // 
            this.MainToolBar.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.MainToolBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.FindBtn, this.VersionLabel });
            this.MainToolBar.Location = new System.Drawing.Point(0, 24);
            this.MainToolBar.Name = "MainToolBar";
            this.MainToolBar.Size = new System.Drawing.Size(1100, 55);
            // 
            // FindBtn
            // 
            this.FindBtn.Name = "FindBtn";
            this.FindBtn.Text = "Найти";
            this.FindBtn.Click += new System.EventHandler(this.FindBtn_Click);
            this.FindBtn.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.FindBtn.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            // 
            // VersionLabel
            // 
            this.VersionLabel.Name = "VersionLabel";
            this.VersionLabel.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.VersionLabel.ForeColor = System.Drawing.Color.Gray;
            // 
            // StatusBar
            // 
            this.StatusBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.StateLabel, this.ProgressBar });
            this.StatusBar.Location = new System.Drawing.Point(0, 728);
            this.StatusBar.Name = "StatusBar";
            this.StatusBar.Size = new System.Drawing.Size(1100, 22);
            // 
            // StateLabel
            // 
            this.StateLabel.Name = "StateLabel";
            this.StateLabel.Spring = true;
            this.StateLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ProgressBar
            // 
            this.ProgressBar.Name = "ProgressBar";
            this.ProgressBar.Size = new System.Drawing.Size(200, 16);
            this.ProgressBar.Visible = false;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 79);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.FoldersTree);
            this.splitContainer1.Panel1.Controls.Add(this.WarningsLabel);
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
            this.splitContainer1.Size = new System.Drawing.Size(1100, 649);
            this.splitContainer1.SplitterDistance = 280;
            // 
            // FoldersTree
            // 
            this.FoldersTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.FoldersTree.HideSelection = false;
            this.FoldersTree.ImageList = this.imageList16;
            this.FoldersTree.Name = "FoldersTree";
            this.FoldersTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.FoldersTree_AfterSelect);
            // 
            // WarningsLabel
            // 
            this.WarningsLabel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.WarningsLabel.Name = "WarningsLabel";
            this.WarningsLabel.Size = new System.Drawing.Size(280, 120);
            this.WarningsLabel.ForeColor = System.Drawing.Color.DarkRed;
            this.WarningsLabel.Padding = new System.Windows.Forms.Padding(4);
            this.WarningsLabel.Visible = false;
            this.WarningsLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.WarningsLabel_LinkClicked);
            // 
            // splitContainer2 (поиск - сверху, свернут)
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer2.Panel1.Controls.Add(this.SearchBox);
            this.splitContainer2.Panel1.Controls.Add(this.SearchLabel);
            this.splitContainer2.Panel1Collapsed = true;
            this.splitContainer2.Panel2.Controls.Add(this.splitContainer3);
            this.splitContainer2.Size = new System.Drawing.Size(816, 649);
            this.splitContainer2.SplitterDistance = 30;
            // 
            // SearchLabel
            // 
            this.SearchLabel.Location = new System.Drawing.Point(4, 6);
            this.SearchLabel.Name = "SearchLabel";
            this.SearchLabel.Size = new System.Drawing.Size(150, 18);
            this.SearchLabel.Text = "Поиск по имени файла:";
            // 
            // SearchBox
            // 
            this.SearchBox.Location = new System.Drawing.Point(160, 4);
            this.SearchBox.Name = "SearchBox";
            this.SearchBox.Size = new System.Drawing.Size(300, 20);
            this.SearchBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SearchBox_KeyDown);
            // 
            // splitContainer3 (правый: список и предпросмотр)
            // 
            this.splitContainer3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer3.Name = "splitContainer3";
            this.splitContainer3.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer3.Panel1.Controls.Add(this.DocList);
            this.splitContainer3.Panel1.Controls.Add(this.FilterBox);
            this.splitContainer3.Panel1.Controls.Add(this.DocListLabel);
            this.splitContainer3.Panel2.Controls.Add(this.PreviewArea);
            this.splitContainer3.Size = new System.Drawing.Size(816, 649);
            this.splitContainer3.SplitterDistance = 300;
            // 
            // DocListLabel
            // 
            this.DocListLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.DocListLabel.Font = new System.Drawing.Font(System.Drawing.SystemFonts.DefaultFont, System.Drawing.FontStyle.Bold);
            this.DocListLabel.Name = "DocListLabel";
            this.DocListLabel.Size = new System.Drawing.Size(816, 20);
            // 
            // FilterBox
            // 
            this.FilterBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.FilterBox.Name = "FilterBox";
            this.FilterBox.Size = new System.Drawing.Size(816, 60);
            this.FilterBox.Text = "Фильтр";
            this.FilterBox.Visible = false;
            // 
            // DocList
            // 
            this.DocList.ContextMenuStrip = this.DocListMenu;
            this.DocList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DocList.FullRowSelect = true;
            this.DocList.HideSelection = false;
            this.DocList.Name = "DocList";
            this.DocList.SmallImageList = this.imageList16;
            this.DocList.StateImageList = this.stateImageList;
            this.DocList.UseCompatibleStateImageBehavior = false;
            this.DocList.View = System.Windows.Forms.View.Details;
            this.DocList.SelectedIndexChanged += new System.EventHandler(this.DocList_SelectedIndexChanged);
            this.DocList.DoubleClick += new System.EventHandler(this.DocList_DoubleClick);
            this.DocList.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.DocList_ColumnClick);
            // 
            // DocListMenu
            // 
            this.DocListMenu.Name = "DocListMenu";
            // 
            // PreviewArea
            // 
            this.PreviewArea.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PreviewArea.Name = "PreviewArea";
            this.PreviewArea.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.PreviewArea_Navigating);
            this.PreviewArea.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.PreviewArea_DocumentCompleted);
            // 
            // image lists
            // 
            this.imageList16.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageList16.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList24.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageList24.ImageSize = new System.Drawing.Size(24, 24);
            this.imageList32.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageList32.ImageSize = new System.Drawing.Size(32, 32);
            this.stateImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.stateImageList.ImageSize = new System.Drawing.Size(16, 16);
            // 
            // timer1 (автоматическая проверка почты)
            // 
            this.timer1.Interval = 600000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // trayIcon
            // 
            this.trayIcon.Text = "Courier.NET";
            this.trayIcon.DoubleClick += new System.EventHandler(this.trayIcon_DoubleClick);
            // 
            // CourierNETMainForm
            // 
            this.ClientSize = new System.Drawing.Size(1100, 750);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.StatusBar);
            this.Controls.Add(this.MainToolBar);
            this.Controls.Add(this.MainMenu);
            this.MainMenuStrip = this.MainMenu;
            this.Name = "CourierNETMainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Courier.NET";
            this.MainToolBar.ResumeLayout(false);
            this.MainToolBar.PerformLayout();
            this.StatusBar.ResumeLayout(false);
            this.StatusBar.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel1.PerformLayout();
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.ResumeLayout(false);
            this.splitContainer3.Panel1.ResumeLayout(false);
            this.splitContainer3.Panel2.ResumeLayout(false);
            this.splitContainer3.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public System.Windows.Forms.MenuStrip MainMenu;
        public System.Windows.Forms.ToolStrip MainToolBar;
        public System.Windows.Forms.ToolStripButton FindBtn;
        public System.Windows.Forms.ToolStripLabel VersionLabel;
        public System.Windows.Forms.StatusStrip StatusBar;
        public System.Windows.Forms.ToolStripStatusLabel StateLabel;
        public System.Windows.Forms.ToolStripProgressBar ProgressBar;
        public System.Windows.Forms.SplitContainer splitContainer1;
        public System.Windows.Forms.TreeView FoldersTree;
        public System.Windows.Forms.LinkLabel WarningsLabel;
        public System.Windows.Forms.SplitContainer splitContainer2;
        public System.Windows.Forms.TextBox SearchBox;
        public System.Windows.Forms.Label SearchLabel;
        public System.Windows.Forms.SplitContainer splitContainer3;
        public System.Windows.Forms.ListView DocList;
        public System.Windows.Forms.ContextMenuStrip DocListMenu;
        public System.Windows.Forms.Label DocListLabel;
        public System.Windows.Forms.GroupBox FilterBox;
        public System.Windows.Forms.WebBrowser PreviewArea;
        public System.Windows.Forms.ImageList imageList16;
        public System.Windows.Forms.ImageList imageList24;
        public System.Windows.Forms.ImageList imageList32;
        public System.Windows.Forms.ImageList stateImageList;
        public System.Windows.Forms.Timer timer1;
        public System.Windows.Forms.NotifyIcon trayIcon;
    }
}
