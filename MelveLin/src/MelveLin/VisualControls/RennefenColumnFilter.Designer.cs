using System.Windows.Forms;
using System.ComponentModel;
namespace MelveLin.VisualControls
{
    partial class RennefenColumnFilter
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.paramBox2 = new System.Windows.Forms.ComboBox();
            this.paramBox1 = new System.Windows.Forms.ComboBox();
            this.conditionBox = new System.Windows.Forms.ComboBox();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.заполнитьПоВыбранномуДокументуToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip2 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.groupBox1.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.contextMenuStrip2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.paramBox2);
            this.groupBox1.Controls.Add(this.paramBox1);
            this.groupBox1.Controls.Add(this.conditionBox);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(394, 51);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Наименование поля";
            // 
            // paramBox2
            // 
            this.paramBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.paramBox2.ContextMenuStrip = this.contextMenuStrip2;
            this.paramBox2.FormattingEnabled = true;
            this.paramBox2.Location = new System.Drawing.Point(256, 19);
            this.paramBox2.Name = "paramBox2";
            this.paramBox2.Size = new System.Drawing.Size(132, 21);
            this.paramBox2.TabIndex = 2;
            this.paramBox2.Visible = false;
            this.paramBox2.DropDown += new System.EventHandler(this.paramBox1_DropDown);
            this.paramBox2.TextChanged += new System.EventHandler(this.paramBox2_TextChanged);
            this.paramBox2.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.paramBox1_MouseDoubleClick);
            // 
            // paramBox1
            // 
            this.paramBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.paramBox1.ContextMenuStrip = this.contextMenuStrip1;
            this.paramBox1.FormattingEnabled = true;
            this.paramBox1.Location = new System.Drawing.Point(103, 19);
            this.paramBox1.Name = "paramBox1";
            this.paramBox1.Size = new System.Drawing.Size(147, 21);
            this.paramBox1.TabIndex = 1;
            this.paramBox1.Visible = false;
            this.paramBox1.DropDown += new System.EventHandler(this.paramBox1_DropDown);
            this.paramBox1.TextChanged += new System.EventHandler(this.paramBox1_TextChanged);
            this.paramBox1.MouseDoubleClick += new MouseEventHandler(paramBox1_MouseDoubleClick);
            // 
            // conditionBox
            // 
            this.conditionBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.conditionBox.FormattingEnabled = true;
            this.conditionBox.Items.AddRange(new object[] {
            "Нет условия",
            "=",
            "≠",
            ">",
            "<",
            "≥",
            "≤",
            "Фрагмент",
            "Начало стр.",
            "Конец стр.",
            "Список", "Диапазон"});
            this.conditionBox.Location = new System.Drawing.Point(6, 19);
            this.conditionBox.Name = "conditionBox";
            this.conditionBox.Size = new System.Drawing.Size(91, 21);
            this.conditionBox.TabIndex = 0;
            this.conditionBox.SelectedIndexChanged += new System.EventHandler(this.conditionBox_SelectedIndexChanged);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.заполнитьПоВыбранномуДокументуToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(286, 26);
            // 
            // заполнитьПоВыбранномуДокументуToolStripMenuItem
            // 
            this.заполнитьПоВыбранномуДокументуToolStripMenuItem.Name = "заполнитьПоВыбранномуДокументуToolStripMenuItem";
            this.заполнитьПоВыбранномуДокументуToolStripMenuItem.Size = new System.Drawing.Size(285, 22);
            this.заполнитьПоВыбранномуДокументуToolStripMenuItem.Text = "Заполнить по выбранному документу";
            this.заполнитьПоВыбранномуДокументуToolStripMenuItem.Click += new System.EventHandler(this.заполнитьПоВыбранномуДокументуToolStripMenuItem_Click);
            // 
            // contextMenuStrip2
            // 
            this.contextMenuStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem1});
            this.contextMenuStrip2.Name = "contextMenuStrip1";
            this.contextMenuStrip2.Size = new System.Drawing.Size(286, 48);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(285, 22);
            this.toolStripMenuItem1.Text = "Заполнить по выбранному документу";
            this.toolStripMenuItem1.Click += new System.EventHandler(this.toolStripMenuItem1_Click);
            // 
            // RennefenColumnFilter
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Name = "RennefenColumnFilter";
            this.Size = new System.Drawing.Size(394, 51);
            this.groupBox1.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.contextMenuStrip2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
        protected System.Windows.Forms.ComboBox paramBox2;
        protected System.Windows.Forms.ComboBox paramBox1;
        protected System.Windows.Forms.ComboBox conditionBox;
        protected System.Windows.Forms.GroupBox groupBox1;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem заполнитьПоВыбранномуДокументуToolStripMenuItem;
        private ContextMenuStrip contextMenuStrip2;
        private ToolStripMenuItem toolStripMenuItem1;
    }
}
