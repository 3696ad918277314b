/*
 * Shows a borderless splash that fades in, reports load progress and closes either on a click or
 * after fading out. On Shown the opacity starts at 0.5 and a timer adds delta on each tick until
 * it is clamped at 1, where delta becomes 0 and ticks do nothing. startFadingDown makes delta
 * negative, so later ticks lower the opacity until it drops below zero, then stop the timer and
 * close the form. A loader calls updateSplashState to widen the progress strip and set the text.
 * The background image is chosen by date unless the caller passes one.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Courier.NET.GUI;
using MelveLin.util;
using MelveLin.engine;

namespace Courier.NET
{
	/// <summary>
	/// Borderless splash that fades in from half opacity, can fade out on request, and shows a
	/// stretched progress strip and the version.
	/// </summary>
	public class SplashForm : Form
	{
		/// <summary>
		/// Current fade level; ticks add delta to it and pass it to setOpacity, which subclasses
		/// may override, so Form.Opacity is never read back.
		/// </summary>
		protected double opacity=0.0;
		/// <summary>
		/// Change per tick: 0.25 while fading in, -0.1 after startFadingDown, and 0 when idle at
		/// full opacity.
		/// </summary>
		protected Double delta = 0.25;
		protected Image img = null;

		private System.ComponentModel.IContainer components = null;
		public System.Windows.Forms.Timer timer1;
		public System.Windows.Forms.Label StateLabel;
		public System.Windows.Forms.PictureBox ProgressBox;
		public System.Windows.Forms.Label VersionLabel;

		/// <summary>
		/// If loading the image throws, init is skipped, so the version label keeps its designer
		/// text.
		/// </summary>
		public SplashForm()
		{
			InitializeComponent();
            // DesignMode is false inside a constructor, so this branch always runs there.
            if (!DesignMode)
            {
                try
                {
                    img = loadBackgroundImage();
                    init(img);
                }
                catch (Exception) { }
            }
            

		}
        /// <summary>
        /// Uses the caller's image as is, skipping the date-based choice.
        /// </summary>
        public SplashForm(Image img)
        {
            InitializeComponent();
            init(img);
        }

        protected void init(Image img)
        {
            try
            {
                setBackground(img);
                // Sizes the form to the background image; a null image throws here and skips the
                // progress setup.
                ClientSize = img.Size;
                if (File.Exists(Application.StartupPath + "/images" + Path.DirectorySeparatorChar + "progress.png"))
                {
                    // The strip starts at zero width and is widened by updateSplashState only when
                    // its image file exists.
                    ProgressBox.Width = 0;
                    StateLabel.Text = "";
                    ProgressBox.Image = IconsCache.loadBitmapNoLock(Application.StartupPath + "/images" + Path.DirectorySeparatorChar + "progress.png");
                }
            }
            catch (Exception ex)
            {
                RennefenLogger.error("Ошибка загрузки сплаша: " + ex);
            }

            // Runs even if the background failed so the version always shows.
            VersionLabel.Text = "Версия " + GenericArmEngine.ProductVersion;
        
        }
        /// <summary>
        /// loadProgress is a fraction; values above 1 widen the strip past the right margin.
        /// Without progress.png the box has no image, so widening it draws nothing.
        /// </summary>
        public virtual void updateSplashState(string state, double loadProgress)
        {
            try
            {
                // The strip spans the width minus equal left and right margins. With a width of
                // 502 and a left of 34, a load progress of 0.5 gives (502 − 68) × 0.5 = 217 px.
                int totWidth = ClientSize.Width - 2 * ProgressBox.Left;
                ProgressBox.Width = (int)(totWidth * loadProgress);
                ProgressBox.Visible = true;

                StateLabel.Text = state;
                StateLabel.Visible = true;

                // Pumps messages so the update paints while the caller blocks the UI thread.
                Application.DoEvents();
            }
            catch (Exception) { }
        }

       

        /// <summary>
        /// The file name is chosen in steps: the plain PNG first, then a seasonal PNG if one
        /// applies and exists, and the JPG if the chosen PNG is absent.
        /// </summary>
        protected Image loadBackgroundImage()
        {
            string fileName = Application.StartupPath + "/images/splash.png";
            DateTime dt = DateTime.Now;
            // Winter image from December 16 to January 14, if the file exists.
            if ((
                    dt.Month == 12 && dt.Day > 15
                )
                ||
                    (
                    dt.Month == 1 && dt.Day < 15
                 )
                )
            {
                string fileNameNY = Application.StartupPath + "/images/splash_ny.png";
                if (File.Exists(fileNameNY))
                    fileName = fileNameNY;
            }

            // The March 1–10 image overrides; a missing .png falls back to the .jpg.
            if (dt.Month == 3 && dt.Day  <= 10)
            {
                string fileNameNY = Application.StartupPath + "/images/splash_8m.png";
                if (File.Exists(fileNameNY))
                    fileName = fileNameNY;
            }

            if (!File.Exists(fileName))
                fileName = Application.StartupPath + "/images/splash.jpg";


            return IconsCache.loadBitmapNoLock(fileName);

        }

        /// <summary>
        /// Hook so subclasses can draw the background another way; init sizes the form from the
        /// image either way.
        /// </summary>
        protected virtual void setBackground(Image img)
        {
            BackgroundImage = img;
        }

		private void SplashForm_Click(object sender, EventArgs e)
		{
			closeSplash();
		}
        /// <summary>
        /// Stopping the timer first keeps a pending tick from calling setOpacity or Close again on
        /// the closed form.
        /// </summary>
        public void closeSplash()
        {
            timer1.Stop();
            Close();
            Application.DoEvents();
        }
        public void startFadingDown()
        {
            // Called while still fading in (e.g. at 0.75), it reverses from that level. From 1.0
            // the form closes on the first tick whose sum goes below zero.
            delta = -0.1;
        }

        protected virtual void timer1_Tick(object sender, System.EventArgs e)
		{
			// Zero delta means fully opaque and idle, so ticks do nothing until startFadingDown.
			if (delta == 0)
                return;
			
			opacity = opacity + delta;
			if (opacity > 1)
			{
				opacity = 1;
				delta = 0;
			} 
			else
					if (opacity < 0)
			{
				opacity = 0; 
				timer1.Stop();
				Close();
			}

			setOpacity(opacity);
            Application.DoEvents();
		}

		/// <summary>
		/// Starting at 0.5 rather than the designer's 0 makes the fade-in short: ticks give 0.75,
		/// then 1.0, then 1.25, which is clamped to 1 with delta set to 0.
		/// </summary>
		protected virtual void SplashForm_Shown(object sender, System.EventArgs e)
		{
			opacity = 0.5;
			setOpacity(opacity);
			timer1.Start();
		}
		public virtual void setOpacity(double opacity)
		{
			Opacity = opacity;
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
		/// The labels and the strip are anchored to the bottom edge, so they keep their distance
		/// from it when init resizes the form to the background image.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.StateLabel = new System.Windows.Forms.Label();
			this.VersionLabel = new System.Windows.Forms.Label();
			this.ProgressBox = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.ProgressBox)).BeginInit();
			this.SuspendLayout();
			// 
			// timer1
			// 
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// StateLabel
			// 
			this.StateLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.StateLabel.AutoSize = true;
			this.StateLabel.BackColor = System.Drawing.Color.Transparent;
			this.StateLabel.ForeColor = System.Drawing.Color.White;
			this.StateLabel.Location = new System.Drawing.Point(31, 239);
			this.StateLabel.Name = "StateLabel";
			this.StateLabel.Size = new System.Drawing.Size(54, 13);
			this.StateLabel.TabIndex = 1;
			this.StateLabel.Text = "действие";
			this.StateLabel.Visible = false;
			// 
			// VersionLabel
			// 
			this.VersionLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.VersionLabel.BackColor = System.Drawing.Color.Transparent;
			this.VersionLabel.Location = new System.Drawing.Point(372, 239);
			this.VersionLabel.Name = "VersionLabel";
			this.VersionLabel.Size = new System.Drawing.Size(108, 13);
			this.VersionLabel.TabIndex = 2;
			this.VersionLabel.Text = "Версия:";
			this.VersionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// ProgressBox
			// 
			this.ProgressBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.ProgressBox.BackColor = System.Drawing.Color.Transparent;
			this.ProgressBox.Location = new System.Drawing.Point(34, 231);
			this.ProgressBox.Name = "ProgressBox";
			this.ProgressBox.Size = new System.Drawing.Size(446, 5);
			this.ProgressBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.ProgressBox.TabIndex = 3;
			this.ProgressBox.TabStop = false;
			this.ProgressBox.Visible = false;
			// 
			// SplashForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.ClientSize = new System.Drawing.Size(502, 266);
			this.Controls.Add(this.ProgressBox);
			this.Controls.Add(this.VersionLabel);
			this.Controls.Add(this.StateLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "SplashForm";
			this.Opacity = 0D;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "SplashForm";
			this.TopMost = true;
			this.Shown += new System.EventHandler(this.SplashForm_Shown);
			this.Click += new System.EventHandler(this.SplashForm_Click);
			((System.ComponentModel.ISupportInitialize)(this.ProgressBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}

}
