namespace MelveLin.VisualControls
{
    partial class RennefenDBColumnFilter
    {
        /// <summary> 
        /// Требуется переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public System.Windows.Forms.ComboBox DBFieldList;

        /// <summary> 
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором компонентов

        /// <summary> 
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.DBFieldList = new System.Windows.Forms.ComboBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // paramBox2
            // 
            this.paramBox2.Location = new System.Drawing.Point(282, 46);
            this.paramBox2.Size = new System.Drawing.Size(106, 21);
            // 
            // paramBox1
            // 
            this.paramBox1.Location = new System.Drawing.Point(6, 46);
            this.paramBox1.Size = new System.Drawing.Size(382, 21);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.DBFieldList);
            this.groupBox1.Size = new System.Drawing.Size(394, 75);
            this.groupBox1.Text = "Доп. фильтр (для пользователей, знакомых со структурой БД)";
            this.groupBox1.Controls.SetChildIndex(this.paramBox2, 0);
            this.groupBox1.Controls.SetChildIndex(this.paramBox1, 0);
            this.groupBox1.Controls.SetChildIndex(this.DBFieldList, 0);
            this.groupBox1.Controls.SetChildIndex(this.conditionBox, 0);
            // 
            // DBFieldList
            // 
            this.DBFieldList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.DBFieldList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.DBFieldList.FormattingEnabled = true;
            this.DBFieldList.Location = new System.Drawing.Point(103, 19);
            this.DBFieldList.Name = "DBFieldList";
            this.DBFieldList.Size = new System.Drawing.Size(285, 21);
            this.DBFieldList.TabIndex = 3;
            // 
            // RennefenDBColumnFilter
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "RennefenDBColumnFilter";
            this.Size = new System.Drawing.Size(394, 75);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
