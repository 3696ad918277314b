/*
 * An always-on-top tool window that reports on a running automation script through a colored
 * read-only log, a progress bar, a stop button and two option checkboxes. Callers reset it with
 * clearLogBox, then feed it through addToLog and setProgress, and read the public checkboxes. The
 * stop button only sets the shared GenericArmGUI cancellation flag.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Xml.Xsl;
using MelveLin.GUI;
using MelveLin.util;
namespace MelveLin.GUI
{
    public class AutoScriptForm : Form
    {
        private IContainer components;
        private GroupBox groupBox1;
        private Panel panel1;
        private ProgressBar progressBar1;
        private Button button1;
        private RichTextBox LogBox;
        private Panel panel2;
        /// <summary>
        /// Public so callers can read them; warnings start ignored (checked), errors start not
        /// ignored.
        /// </summary>
        public CheckBox ignoreErrorsBox;
        public CheckBox ignoreWarnBox;

        public AutoScriptForm()
        {
            InitializeComponent();
            // Skips the icon cache lookup while the form is being designed.
            if (!DesignMode)
            {
                try
                {
                    // A missing or failing icon is ignored so the button still shows its text.
                    this.button1.Image = GenericArmGUI.iconsCache.getIcon("cancel.png", 16);
                }
                catch { }
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Cancelling only sets a shared flag; the running script must poll it. The red bottom
            // panel and disabled button stay until clearLogBox resets them.
            GenericArmGUI.IsAutoScripterCancelled = true;
            this.panel1.BackColor = Color.Red;
            button1.Enabled = false;
        }

        /// <summary>
        /// Restores the cancel-button state and empties the log, but leaves the progress bar and
        /// GenericArmGUI.IsAutoScripterCancelled unchanged.
        /// </summary>
        public void clearLogBox()
        {
            this.LogBox.Text = "";
            this.panel1.BackColor = SystemColors.Control;
            button1.Enabled = true;
        }
        public void addToLog(string text, Color color)
        {
            // Setting SelectionColor before AppendText colors only the appended line, so each
            // message keeps its own color.
            LogBox.SelectionColor = color;
            LogBox.AppendText(text+"\r\n");
            RennefenLogger.infoDevMode(text); 
        }

        public void setProgress(int progress)
        {
            // Out-of-range values are dropped silently rather than clamped, because assigning
            // outside Minimum..Maximum makes ProgressBar.Value throw.
            if(progress >= progressBar1.Minimum && progress <= progressBar1.Maximum)
                this.progressBar1.Value = progress;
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
        /// Fill-docked controls are added before their Bottom-docked siblings, so the bottom panels
        /// are laid out first and the group box and log take the remaining space.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new GroupBox();
            this.panel1 = new Panel();
            this.progressBar1 = new ProgressBar();
            this.button1 = new Button();
            this.LogBox = new RichTextBox();
            this.panel2 = new Panel();
            this.ignoreWarnBox = new CheckBox();
            this.ignoreErrorsBox = new CheckBox();
            this.groupBox1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.LogBox);
            this.groupBox1.Controls.Add(this.panel2);
            this.groupBox1.Dock = DockStyle.Fill;
            this.groupBox1.Location = new Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(419, 224);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Ход исполнения скрипта автоматизации";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.progressBar1);
            this.panel1.Controls.Add(this.button1);
            this.panel1.Dock = DockStyle.Bottom;
            this.panel1.Location = new Point(0, 224);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(419, 38);
            this.panel1.TabIndex = 1;
            // 
            // progressBar1
            // 
            this.progressBar1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.progressBar1.Location = new Point(10, 6);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new Size(294, 23);
            this.progressBar1.TabIndex = 1;
            // 
            // button1
            // 
            this.button1.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.button1.Location = new Point(310, 6);
            this.button1.Name = "button1";
            this.button1.Size = new Size(97, 23);
            this.button1.TabIndex = 0;
            this.button1.Text = "Остановить";
            this.button1.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            // 
            // LogBox
            // 
            this.LogBox.Dock = DockStyle.Fill;
            this.LogBox.Location = new Point(3, 16);
            this.LogBox.Name = "LogBox";
            this.LogBox.ReadOnly = true;
            this.LogBox.Size = new Size(413, 175);
            this.LogBox.TabIndex = 0;
            this.LogBox.Text = "";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.ignoreErrorsBox);
            this.panel2.Controls.Add(this.ignoreWarnBox);
            this.panel2.Dock = DockStyle.Bottom;
            this.panel2.Location = new Point(3, 191);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(413, 30);
            this.panel2.TabIndex = 1;
            // 
            // ignoreWarnBox
            // 
            this.ignoreWarnBox.AutoSize = true;
            this.ignoreWarnBox.Checked = true;
            this.ignoreWarnBox.CheckState = CheckState.Checked;
            this.ignoreWarnBox.Location = new Point(12, 6);
            this.ignoreWarnBox.Name = "ignoreWarnBox";
            this.ignoreWarnBox.Size = new Size(186, 17);
            this.ignoreWarnBox.TabIndex = 0;
            this.ignoreWarnBox.Text = "Игнорировать предупреждения";
            this.ignoreWarnBox.UseVisualStyleBackColor = true;
            // 
            // ignoreErrorsBox
            // 
            this.ignoreErrorsBox.AutoSize = true;
            this.ignoreErrorsBox.Location = new Point(216, 7);
            this.ignoreErrorsBox.Name = "ignoreErrorsBox";
            this.ignoreErrorsBox.Size = new Size(139, 17);
            this.ignoreErrorsBox.TabIndex = 1;
            this.ignoreErrorsBox.Text = "Игнорировать ошибки";
            this.ignoreErrorsBox.UseVisualStyleBackColor = true;
            // 
            // AutoScriptForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(419, 262);
            this.ControlBox = false;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.Name = "AutoScriptForm";
            this.Text = "Автоматизация";
            this.TopMost = true;
            this.groupBox1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
