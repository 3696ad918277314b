/*
 * Filter panel for PFR document lists that adds a file-name search box to the default filter.
 * getSQLFilterExpression appends the box's condition to the base expression and registers the
 * "filename" parameter. The change handlers colour a control yellow when it holds a non-default
 * value and white otherwise.
 */
using System;
using Courier.NET.engine;
using Courier.NET.standard_plugins;
using System.Windows.Forms;
using MelveLin.VisualControls;
using MelveLin.engine;

namespace CourierPluginNalogPFR.standard_plugins.pfr
{
	[FilterPlugin]
	public class PFRDocServiceFilterPlugin : DefaultFilterPlugin
	{
		private System.Windows.Forms.Label label7;
        private FragmentTextBox FileNameBox;
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// When created while plugins are still loading, the constructor returns early and builds
		/// no controls.
		/// </summary>
		public PFRDocServiceFilterPlugin()
		{
			if (GenericPluginsManager.pluginsLoadingInProgress)
				return;

			// This call is required by the Windows Form Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Forwards to the base description handler, so year edits take the same path as
		/// description edits.
		/// </summary>
		private void YearBox_TextChanged(object sender, System.EventArgs e)
		{
			base.DescBox_TextChanged(sender, e);
		}

        private void PFRDocTypeBox_SelectedIndexChanged(object sender, EventArgs e)
        {
			// Index 0 shows white and any other choice yellow, marking an active selection.
			if(!(sender is ComboBox)) return;
            (sender as ComboBox).BackColor = (sender as ComboBox).SelectedIndex == 0 ? System.Drawing.Color.White : System.Drawing.Color.Yellow;
        }

        

		/// <summary>
		/// Starts from the base expression, then adds the file-name condition only when the box has
		/// text.
		/// </summary>
		public override string getSQLFilterExpression()
		{
			string expr = base.getSQLFilterExpression();

            //FileName

            if (FileNameBox.textBox.Text != "")
            {
                // "AND" is added only when the base already produced a condition, e.g. base "A"
                // gives "A AND " plus the file-name condition.
                if (expr != "")
                    expr += " AND ";

                string aftext, atType;

                // The box builds the condition on DOC_FILENAME with the parameter name "filename"
                // and returns the value to bind through aftext.
                expr += FileNameBox.getSQLCondition("DOC_FILENAME", "filename", out aftext, out atType);

                // The parameter name here must match the one passed to getSQLCondition.
                parameters.Add("filename", aftext);

            }

			return expr;
		}

        
        private void FileNameBox_TextBoxTextChanged(object sender, EventArgs e)
        {
            // The text box turns yellow while it has text and white when cleared.
            FileNameBox.textBox.BackColor = 
                FileNameBox.textBox.Text == "" ?  System.Drawing.Color.White : System.Drawing.Color.Yellow;
        }

		private void MenuBtn_Click(object sender, EventArgs e) {
		}

		/// <summary>
		/// Disposes the designer container, if one was created, before the base disposal.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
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
			this.DescBox.Location = new System.Drawing.Point(501, 32);
			this.DescBox.Size = new System.Drawing.Size(124, 20);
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
			this.label4.Location = new System.Drawing.Point(442, 37);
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
            this.MenuBtn.Click += new EventHandler(MenuBtn_Click);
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
			this.FileNameBox.CurrentSearchType = MelveLin.VisualControls.FragmentTextBox.TextSearchTypes.FRAGMENT;
			this.FileNameBox.Location = new System.Drawing.Point(501, 0);
			this.FileNameBox.Name = "FileNameBox";
			this.FileNameBox.Size = new System.Drawing.Size(247, 28);
			this.FileNameBox.TabIndex = 18;
			this.FileNameBox.TextBoxTextChanged += new System.EventHandler(this.FileNameBox_TextBoxTextChanged);
			// 
			// PFRDocServiceFilterPlugin
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.FileNameBox);
			this.Controls.Add(this.label7);
			this.Name = "PFRDocServiceFilterPlugin";
			this.Size = new System.Drawing.Size(774, 61);
			this.Controls.SetChildIndex(this.filenamelabel, 0);
			this.Controls.SetChildIndex(this.FileNameEdit, 0);
			this.Controls.SetChildIndex(this.MenuBtn, 0);
			this.Controls.SetChildIndex(this.label4, 0);
			this.Controls.SetChildIndex(this.DescBox, 0);
			this.Controls.SetChildIndex(this.label1, 0);
			this.Controls.SetChildIndex(this.dateFromPicker, 0);
			this.Controls.SetChildIndex(this.label2, 0);
			this.Controls.SetChildIndex(this.dateToPicker, 0);
			this.Controls.SetChildIndex(this.predefinedPeriodsCB, 0);
			this.Controls.SetChildIndex(this.searchButton, 0);
			this.Controls.SetChildIndex(this.label7, 0);
			this.Controls.SetChildIndex(this.FileNameBox, 0);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
