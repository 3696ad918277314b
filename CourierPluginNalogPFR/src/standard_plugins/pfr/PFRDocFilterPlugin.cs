/*
 * Search filter panel for PFR documents that extends the inherited filter with a pack-type list,
 * year and period boxes, and a file-name fragment box. getSQLFilterExpression starts from the base
 * expression and appends one AND-joined condition for each field that is set. Each condition
 * registers its own named parameter. The change handlers keep the inherited search state current
 * and tint any field that is filtering yellow.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using MelveLin.engine;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.pfr
{
    [FilterPlugin]
    public class PFRDocFilterPlugin : Courier.NET.standard_plugins.DefaultFilterPlugin
    {
        /// <summary>
        /// Item 0 means every pack type, and every other item is matched literally against
        /// attachment types.
        /// </summary>
        private System.Windows.Forms.ComboBox PFRDocTypeBox;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox YearBox;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox PeriodBox;
        private System.Windows.Forms.Label label7;
        private MelveLin.VisualControls.FragmentTextBox FileNameBox;
        private System.ComponentModel.IContainer components = null;

        // чтобы корректно инициализировался дизайнер VS - контрол должен наследоваться от UserControl, 
        // а не от Control !
        public PFRDocFilterPlugin()
            : base()
        {
            // An instance created while plugins are loading gets no child controls, because
            // InitializeComponent and the initial selection are skipped.
            if (GenericPluginsManager.pluginsLoadingInProgress)
                return;

            InitializeComponent();

            // Selecting item 0 means no pack-type condition is applied, and the change handler
            // paints the box white.
            PFRDocTypeBox.SelectedIndex = 0;
        }

        // надо определить обработчик для события изменения текста даты окончания периода,
        // чтобы новое значение попадало в параметры перед поиском
        private void YearBox_TextChanged(object sender, EventArgs e)
        {
            // PeriodBox.TextChanged is wired to this handler too, so year and period edits both go
            // through the inherited description handler.
            DescBox_TextChanged(sender, e);
        }

        private void PFRDocTypeBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // White marks the neutral item 0 and yellow marks an active pack-type filter.
            if (!(sender is ComboBox)) return;

            (sender as ComboBox).BackColor =
                (sender as ComboBox).SelectedIndex == 0 ? System.Drawing.Color.White : System.Drawing.Color.Yellow;
        }


        public override string getSQLFilterExpression()
        {
            string sqlFilt = base.getSQLFilterExpression();

            // For example, choosing "пачкаРСВ" adds an EXISTS subquery over DOC_ATTACHMENTS and
            // binds @category to "пачкаРСВ".
            if (PFRDocTypeBox.SelectedIndex > 0)
            {
                // Each block adds " AND " only when something precedes it, so with an empty base
                // and only a year set the result is just " [ГодОтч]=@year ".
                if (sqlFilt != "")
                    sqlFilt += " AND ";
                sqlFilt += " exists (select att_id from DOC_ATTACHMENTS WHERE ATT_DOC_ID=DOC_ID AND ATT_DOC_TYPE=@category) ";
                parameters.Add("category", PFRDocTypeBox.Text);
            }


            // Period and year are compared as the raw text typed in, with no parsing.
            if (PeriodBox.Text != "")
            {
                if (sqlFilt != "")
                    sqlFilt += " AND ";
                sqlFilt += " [ПериодОтч]=@per ";
                parameters.Add("per", PeriodBox.Text);
            }

            if (YearBox.Text != "")
            {
                if (sqlFilt != "")
                    sqlFilt += " AND ";
                sqlFilt += " [ГодОтч]=@year ";
                parameters.Add("year", YearBox.Text);
            }
            if (FileNameBox.textBox.Text != "")
            {
                if (sqlFilt != "")
                    sqlFilt += " AND ";
                string par = "";
                string op = "";
                // FileNameBox builds the DOC_FILENAME condition using the "filename" parameter
                // name and returns the value to bind in par.
                sqlFilt += FileNameBox.getSQLCondition("DOC_FILENAME", "filename", out par, out op);
                parameters.Add("filename", par);
            }
            return sqlFilt;
        }

        private void FileNameBox_TextBoxTextChanged(object sender, EventArgs e)
        {
            // Yellow shows that a file-name fragment is filtering, and white shows the box is
            // empty.
            if (FileNameBox.textBox.Text == "")
                FileNameBox.textBox.BackColor = System.Drawing.Color.White;
            else
                FileNameBox.textBox.BackColor = System.Drawing.Color.Yellow;
        }

        private void MenuBtn_Click(object sender, EventArgs e)
        {

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Repositions the inherited controls and adds the new ones. The inherited FileNameEdit is
        /// hidden, and file-name filtering reads FileNameBox instead.
        /// </summary>
        private void InitializeComponent()
        {
            this.PFRDocTypeBox = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.YearBox = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.PeriodBox = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.FileNameBox = new MelveLin.VisualControls.FragmentTextBox();
            this.SuspendLayout();
            // 
            // searchButton
            // 
            this.searchButton.Location = new System.Drawing.Point(631, 30);
            // 
            // DescBox
            // 
            this.DescBox.Location = new System.Drawing.Point(508, 32);
            this.DescBox.Size = new System.Drawing.Size(117, 20);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(4, 7);
            // 
            // dateFromPicker
            // 
            this.dateFromPicker.Location = new System.Drawing.Point(27, 3);
            this.dateFromPicker.Size = new System.Drawing.Size(137, 20);
            // 
            // dateToPicker
            // 
            this.dateToPicker.Location = new System.Drawing.Point(200, 4);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(170, 7);
            // 
            // predefinedPeriodsCB
            // 
            this.predefinedPeriodsCB.Location = new System.Drawing.Point(302, 4);
            this.predefinedPeriodsCB.Size = new System.Drawing.Size(137, 21);
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(444, 36);
            this.label4.Size = new System.Drawing.Size(60, 13);
            this.label4.Text = "Описание:";
            // 
            // filenamelabel
            // 
            this.filenamelabel.Location = new System.Drawing.Point(232, 8);
            // 
            // FileNameEdit
            // 
            this.FileNameEdit.BackColor = System.Drawing.Color.Silver;
            this.FileNameEdit.Location = new System.Drawing.Point(200, 30);
            this.FileNameEdit.Size = new System.Drawing.Size(72, 28);
            this.FileNameEdit.Visible = false;
            // 
            // MenuBtn
            // 
            this.MenuBtn.Location = new System.Drawing.Point(722, 31);
            this.MenuBtn.Click += new System.EventHandler(this.MenuBtn_Click);
            // 
            // PFRDocTypeBox
            // 
            this.PFRDocTypeBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.PFRDocTypeBox.FormattingEnabled = true;
            this.PFRDocTypeBox.Items.AddRange(new object[] {
            "[Все пачки]",
            "пачкаАДВ",
            "пачкаДСВ",
            "пачкаИС",
            "пачкаЗВУК",
            "пачкаЗПФ",
            "пачкаРСВ",
            "реестрДСВ",
            "вложение"});
            this.PFRDocTypeBox.Location = new System.Drawing.Point(27, 29);
            this.PFRDocTypeBox.Name = "PFRDocTypeBox";
            this.PFRDocTypeBox.Size = new System.Drawing.Size(137, 21);
            this.PFRDocTypeBox.TabIndex = 11;
            this.PFRDocTypeBox.SelectedIndexChanged += new System.EventHandler(this.PFRDocTypeBox_SelectedIndexChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(166, 32);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(28, 13);
            this.label5.TabIndex = 12;
            this.label5.Text = "Год:";
            // 
            // YearBox
            // 
            this.YearBox.Location = new System.Drawing.Point(200, 29);
            this.YearBox.Name = "YearBox";
            this.YearBox.Size = new System.Drawing.Size(66, 20);
            this.YearBox.TabIndex = 13;
            this.YearBox.TextChanged += new System.EventHandler(this.YearBox_TextChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(272, 32);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(23, 13);
            this.label6.TabIndex = 14;
            this.label6.Text = "Кв:";
            // 
            // PeriodBox
            // 
            this.PeriodBox.Location = new System.Drawing.Point(302, 29);
            this.PeriodBox.Name = "PeriodBox";
            this.PeriodBox.Size = new System.Drawing.Size(31, 20);
            this.PeriodBox.TabIndex = 15;
            this.PeriodBox.TextChanged += new System.EventHandler(this.YearBox_TextChanged);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(444, 7);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(58, 13);
            this.label7.TabIndex = 16;
            this.label7.Text = "Имя конт:";
            // 
            // FileNameBox
            // 
            this.FileNameBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.FileNameBox.CurrentSearchType = default(MelveLin.VisualControls.FragmentTextBox.TextSearchTypes);
            this.FileNameBox.Location = new System.Drawing.Point(508, 1);
            this.FileNameBox.Name = "FileNameBox";
            this.FileNameBox.Size = new System.Drawing.Size(240, 28);
            this.FileNameBox.TabIndex = 18;
            this.FileNameBox.TextBoxTextChanged += new System.EventHandler(this.FileNameBox_TextBoxTextChanged);
            // 
            // PFRDocFilterPlugin
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.FileNameBox);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.PeriodBox);
            this.Controls.Add(this.PFRDocTypeBox);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.YearBox);
            this.Controls.Add(this.label6);
            this.Name = "PFRDocFilterPlugin";
            this.Size = new System.Drawing.Size(774, 61);
            this.Controls.SetChildIndex(this.filenamelabel, 0);
            this.Controls.SetChildIndex(this.FileNameEdit, 0);
            this.Controls.SetChildIndex(this.MenuBtn, 0);
            this.Controls.SetChildIndex(this.label6, 0);
            this.Controls.SetChildIndex(this.YearBox, 0);
            this.Controls.SetChildIndex(this.label5, 0);
            this.Controls.SetChildIndex(this.label4, 0);
            this.Controls.SetChildIndex(this.DescBox, 0);
            this.Controls.SetChildIndex(this.PFRDocTypeBox, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.dateFromPicker, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.dateToPicker, 0);
            this.Controls.SetChildIndex(this.predefinedPeriodsCB, 0);
            this.Controls.SetChildIndex(this.searchButton, 0);
            this.Controls.SetChildIndex(this.PeriodBox, 0);
            this.Controls.SetChildIndex(this.label7, 0);
            this.Controls.SetChildIndex(this.FileNameBox, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    } // class PFRDocFilterPlugin
} // namespace CourierPluginNalogPFR.standard_plugins.pfr
