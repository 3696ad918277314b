/*
 * Shows a topmost, semi-transparent progress window for a long task, with a state label, a detail
 * label, a progress bar and a log list that appears only once messages arrive. The caller drives
 * the public controls directly. Cancellation is cooperative: the confirmed link click only sets
 * isCancelled, and the running task must check it. Messages go through addLoggerEvent, which moves
 * to the UI thread and then to addLoggerEvent1, which opens the list, picks an icon and colour by
 * level, appends the message and scrolls to it. The Shown handler collapses the list if nothing
 * was logged yet.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MelveLin.w7;
using Courier.NET.GUI;
using MelveLin.GUI;

namespace Courier.NET 
{
	/// <summary>
	/// Borderless, semi-transparent, topmost window for a long task. The task polls isCancelled;
	/// the form never stops the work itself.
	/// </summary>
	public class ProgressForm : Form
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.PictureBox pictureBox1;
		public MelveLin.w7.Windows7ProgressBar ProgressBar;
		public System.Windows.Forms.Label StateLabel;
		/// <summary>
		/// Starts hidden in InitializeComponent, so cancelling is possible only after the caller
		/// makes it visible.
		/// </summary>
		public System.Windows.Forms.LinkLabel cancelLabel;
		public System.Windows.Forms.Label SubProgressLabel;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		public System.Windows.Forms.ListView logView;

		public ProgressForm()
		{
			InitializeComponent();
		}
		/// <summary>
		/// Set only from the UI thread after confirmation. Readers on another thread may see it
		/// late.
		/// </summary>
		public bool isCancelled = false;



		/// <summary>
		/// Any failure here, such as a missing file or no GUI instance, is swallowed and leaves the
		/// designer's LightGray background. The small image list is attached only when the GUI
		/// instance exists; otherwise the image indexes set by addLoggerEvent1 have no images to
		/// show.
		/// </summary>
		private void ProgressForm_Load(object sender, EventArgs e)
		{
            try
            {
                pictureBox1.Image = GenericArmGUI.iconsCache.getIcon("clock.png",64);
                BackgroundImage = IconsCache.loadBitmapNoLock(Application.StartupPath + "/images/bluegradient_vm.png");

                GenericArmGUI app = GenericArmGUI.getInstance();
                if (app != null)
                    logView.SmallImageList = app.getSmallIconImageList();

            }
            catch { }
		}

        private void cancelLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Declining the dialog leaves the flag false and the link active.
            if (GenericArmGUI.getInstance().showConfirmDlg("Прервать текущую операцию?"))
            {
                isCancelled = true;
                // Disabling the link stops a second confirmation while the task runs on until its
                // next check of the flag.
                cancelLabel.Enabled = false;
                cancelLabel.Text = "Ждите...";
            }
        }
        public void showLogList()
        {
            if(!logView.Visible){
                // Grows the form so the list fits with a 10 px margin; skipped when already
                // visible so repeated calls don't grow it again.
                Height = logView.Bottom + 10;
                logView.Visible = true;
            }
        }
        /// <summary>
        /// Also discards every logged message; a later addLoggerEvent reopens the list and restores
        /// the height through showLogList.
        /// </summary>
        public void hideLogList()
        {
            logView.Items.Clear();
            // Cuts the form off at the list's top edge, hiding it without moving the other
            // controls.
            Height = logView.Top;
            logView.Visible = false;
        }
        public void addLoggerEvent(int AlertLevel, string msg)
        {
            try
            {
                // Calls from worker threads are marshalled through the main GUI instance, not this
                // form. If that instance is null the message is silently dropped, and any
                // exception is swallowed.
                if (this.InvokeRequired)
                {
                    GenericArmGUI app = GenericArmGUI.getInstance();
                    if (app != null)
                        app.Invoke(new MethodInvoker(() => addLoggerEvent1(AlertLevel, msg)));
                }
                else
                    addLoggerEvent1(AlertLevel, msg);
            }
            catch 
            {}
        }
        /// <summary>
        /// Must run on the UI thread, since it touches the list and the form height.
        /// </summary>
        private void addLoggerEvent1(int AlertLevel, string msg)
        {
            showLogList();

            // Levels other than 3–6 keep image index 0 and the main fore colour.
            int ImageIndex = 0;
            Color fgcolor = CustomColorPalette.MainForeColor;
            // Level 5, for example, gets the index of "no.png" and Crimson text. Level 4 gets the
            // warning icon in Blue, and level 6 gets "redled.png" in Red.
            switch (AlertLevel)
            {
                case 3: ImageIndex = GenericArmGUI.getInstance().getSmallIconIndex("info.png"); fgcolor = CustomColorPalette.MainForeColor; break;
                case 5: ImageIndex = GenericArmGUI.getInstance().getSmallIconIndex("no.png"); fgcolor = Color.Crimson; break;
                case 6: ImageIndex = GenericArmGUI.getInstance().getSmallIconIndex("redled.png"); fgcolor = Color.Red; break;
                case 4: ImageIndex = GenericArmGUI.getInstance().getSmallIconIndex("messagebox_warning.png"); fgcolor = Color.Blue; break;
            }


            ListViewItem lvi = new ListViewItem { Text = msg, ImageIndex = ImageIndex, ForeColor = fgcolor };
            logView.Items.Add(lvi);
            // Scrolls so the newest message is visible.
            logView.TopItem = lvi;
            // Widens the single column to its longest message, so long lines are not cut at the
            // designer width of 300 px.
            logView.Columns[0].AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
        }

        private void ProgressForm_Shown(object sender, EventArgs e)
        {
            // Collapses the empty log only once shown, so messages logged before showing keep the
            // list open.
            if (logView.Items.Count == 0)
                hideLogList();
        }

        /// <summary>
        /// Also wired to StateLabel, SubProgressLabel and logView, but not to the picture or the
        /// progress bar; nothing in this class sets TopMost back.
        /// </summary>
        private void ProgressForm_Click(object sender, EventArgs e)
        {
            // Any click drops topmost so the user can reach other windows behind it.
            TopMost = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The designer height of 247 includes the log at 118–244; with no border, setting Height
        /// to logView.Top (118) in hideLogList leaves only the upper controls.
        /// </summary>
        private void InitializeComponent()
        {
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.StateLabel = new System.Windows.Forms.Label();
            this.cancelLabel = new System.Windows.Forms.LinkLabel();
            this.SubProgressLabel = new System.Windows.Forms.Label();
            this.logView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.ProgressBar = new MelveLin.w7.Windows7ProgressBar();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox1.InitialImage = null;
            this.pictureBox1.Location = new System.Drawing.Point(12, 12);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(64, 64);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // StateLabel
            // 
            this.StateLabel.BackColor = System.Drawing.Color.Transparent;
            this.StateLabel.Location = new System.Drawing.Point(82, 12);
            this.StateLabel.Name = "StateLabel";
            this.StateLabel.Size = new System.Drawing.Size(295, 38);
            this.StateLabel.TabIndex = 2;
            this.StateLabel.Text = "Действие";
            this.StateLabel.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.StateLabel.Click += new System.EventHandler(this.ProgressForm_Click);
            // 
            // cancelLabel
            // 
            this.cancelLabel.AutoSize = true;
            this.cancelLabel.BackColor = System.Drawing.Color.Transparent;
            this.cancelLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cancelLabel.Location = new System.Drawing.Point(237, 99);
            this.cancelLabel.Name = "cancelLabel";
            this.cancelLabel.Size = new System.Drawing.Size(131, 12);
            this.cancelLabel.TabIndex = 3;
            this.cancelLabel.TabStop = true;
            this.cancelLabel.Text = "Прервать текущую операцию";
            this.cancelLabel.Visible = false;
            this.cancelLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.cancelLabel_LinkClicked);
            // 
            // SubProgressLabel
            // 
            this.SubProgressLabel.AutoEllipsis = true;
            this.SubProgressLabel.BackColor = System.Drawing.Color.Transparent;
            this.SubProgressLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.SubProgressLabel.ForeColor = System.Drawing.Color.Blue;
            this.SubProgressLabel.Location = new System.Drawing.Point(3, 83);
            this.SubProgressLabel.Name = "SubProgressLabel";
            this.SubProgressLabel.Size = new System.Drawing.Size(374, 16);
            this.SubProgressLabel.TabIndex = 4;
            this.SubProgressLabel.Text = "Подробности";
            this.SubProgressLabel.Click += new System.EventHandler(this.ProgressForm_Click);
            // 
            // logView
            // 
            this.logView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.logView.FullRowSelect = true;
            this.logView.HideSelection = false;
            this.logView.Location = new System.Drawing.Point(5, 118);
            this.logView.Name = "logView";
            this.logView.Size = new System.Drawing.Size(372, 126);
            this.logView.TabIndex = 5;
            this.logView.UseCompatibleStateImageBehavior = false;
            this.logView.View = System.Windows.Forms.View.Details;
            this.logView.Click += new System.EventHandler(this.ProgressForm_Click);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Сообщение";
            this.columnHeader1.Width = 300;
            // 
            // ProgressBar
            // 
            this.ProgressBar.ContainerControl = this;
            this.ProgressBar.Location = new System.Drawing.Point(82, 53);
            this.ProgressBar.Name = "ProgressBar";
            this.ProgressBar.ShowInTaskbar = true;
            this.ProgressBar.Size = new System.Drawing.Size(286, 23);
            this.ProgressBar.TabIndex = 1;
            // 
            // ProgressForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.LightGray;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(380, 247);
            this.Controls.Add(this.logView);
            this.Controls.Add(this.SubProgressLabel);
            this.Controls.Add(this.cancelLabel);
            this.Controls.Add(this.StateLabel);
            this.Controls.Add(this.ProgressBar);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ProgressForm";
            this.Opacity = 0.75D;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ProgressForm";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.ProgressForm_Load);
            this.Shown += new System.EventHandler(this.ProgressForm_Shown);
            this.Click += new System.EventHandler(this.ProgressForm_Click);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
	}

}
