/*
 * Search filter panel for PFR letters that adds a letter-category list to the inherited filter.
 * getSQLFilterExpression extends the base expression according to the selected item. The selection
 * handler tints the list yellow whenever a category other than "all" is chosen.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using MelveLin.engine;
using MelveLin.util;
using MelveLin.UI;

namespace CourierPluginNalogPFR.standard_plugins.pfr
{
    [FilterPlugin]
    public class PFRLetterFilterPlugin : Courier.NET.standard_plugins.DefaultFilterPlugin
    {
        private System.Windows.Forms.ComboBox CategoryBox;
        private System.Windows.Forms.Label label5;
        private System.ComponentModel.IContainer components = null;

        public PFRLetterFilterPlugin()
        {
            // An instance built while plugins are loading has no controls and no initial
            // selection.
            if (GenericPluginsManager.pluginsLoadingInProgress)
                return;

            InitializeComponent();

            CategoryBox.SelectedIndex = 0;
        }

        public override string getSQLFilterExpression()
        {
            string sqlFilt = base.getSQLFilterExpression();

            // Item 0 adds nothing. Item 1, an ordinary letter, matches an empty category. Item 2
            // and above bind the chosen text, for example @category = "Рассылка".
            if (CategoryBox.SelectedIndex == 1)
                sqlFilt += " AND [категорияПисьма]='' ";
            else if (CategoryBox.SelectedIndex > 1)
            {
                if (sqlFilt != "")
                    sqlFilt += " AND ";
                sqlFilt += " [категорияПисьма]=@category ";
                parameters.Add("category", CategoryBox.Text);
            }
            return sqlFilt;
        }

        private void CategoryBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // White means all categories, and yellow means a category filter is active.
            if (!(sender is ComboBox)) return;

            (sender as ComboBox).BackColor =
                (sender as ComboBox).SelectedIndex == 0 ? System.Drawing.Color.White : System.Drawing.Color.Yellow;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.CategoryBox = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // searchButton
            // 
            this.searchButton.Location = new System.Drawing.Point(696, 38);
            // 
            // DescBox
            // 
            this.DescBox.Location = new System.Drawing.Point(490, 40);
            this.DescBox.Size = new System.Drawing.Size(200, 20);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 41);
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(450, 41);
            this.label4.Size = new System.Drawing.Size(34, 13);
            this.label4.Text = "Тема";
            // 
            // filenamelabel
            // 
            this.filenamelabel.Size = new System.Drawing.Size(82, 13);
            this.filenamelabel.Text = "Имя вложения";
            // 
            // FileNameEdit
            // 
            this.FileNameEdit.Location = new System.Drawing.Point(336, 10);
            this.FileNameEdit.Size = new System.Drawing.Size(477, 28);
            // 
            // MenuBtn
            // 
            this.MenuBtn.Location = new System.Drawing.Point(787, 38);
            // 
            // CategoryBox
            // 
            this.CategoryBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CategoryBox.FormattingEnabled = true;
            this.CategoryBox.Items.AddRange(new object[] {
            "[Все категории]",
            "Обычное письмо",
            "Ретроконверсия",
            "Администрирование",
            "Рассылка",
            "Рассылка СОС"});
            this.CategoryBox.Location = new System.Drawing.Point(323, 37);
            this.CategoryBox.Name = "CategoryBox";
            this.CategoryBox.Size = new System.Drawing.Size(121, 21);
            this.CategoryBox.TabIndex = 11;
            this.CategoryBox.SelectedIndexChanged += new System.EventHandler(this.CategoryBox_SelectedIndexChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(258, 40);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(60, 13);
            this.label5.TabIndex = 16;
            this.label5.Text = "Категория";
            // 
            // PFRLetterFilterPlugin
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label5);
            this.Controls.Add(this.CategoryBox);
            this.Name = "PFRLetterFilterPlugin";
            this.Size = new System.Drawing.Size(816, 66);
            this.Controls.SetChildIndex(this.DescBox, 0);
            this.Controls.SetChildIndex(this.label4, 0);
            this.Controls.SetChildIndex(this.dateToPicker, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.predefinedPeriodsCB, 0);
            this.Controls.SetChildIndex(this.filenamelabel, 0);
            this.Controls.SetChildIndex(this.FileNameEdit, 0);
            this.Controls.SetChildIndex(this.MenuBtn, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.dateFromPicker, 0);
            this.Controls.SetChildIndex(this.searchButton, 0);
            this.Controls.SetChildIndex(this.CategoryBox, 0);
            this.Controls.SetChildIndex(this.label5, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    } // class PFRLetterFilterPlugin
} // namespace CourierPluginNalogPFR.standard_plugins.pfr
