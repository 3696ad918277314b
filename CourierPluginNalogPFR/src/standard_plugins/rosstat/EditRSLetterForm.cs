/*
 * Edits a letter by mapping the subject and body text boxes onto the "тема" and "Содержимое" nodes
 * under /Сообщение/Документ in the inherited xmlHeaders. readDataFromXMLContent reads those nodes
 * into the boxes, and updateXMLContent writes the boxes back and passes the changed XML to
 * Document.updateDocContentXML.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using System.Net.Mail;
using System.Net.Mime;


using Courier.NET.engine;
using Courier.NET.standard_plugins.pfr;

using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.rosstat
{
	/// <summary>
	/// Сообщение Респондента в Росстат
	/// </summary>
	public class EditRSLetterForm : EditPfrMsgForm
	{
		private System.ComponentModel.IContainer components = null;
		
		public EditRSLetterForm() : base()
		{
			//
			// Windows Form Designer support
			//
			InitializeComponent();

			attType = "приложениеПисьма";

			FaqLink = "cr_letter_stat.htm";
		}
		
		/// <summary>
		/// Ignores attFile, so every attachment gets the type set in the constructor.
		/// </summary>
		protected override string getAttDocType(string attFile)
		{
			return attType;
		}
		
		protected override void readDataFromXMLContent()
		{
			SubjectBox.Text = xmlHeaders.SelectSingleNode("/Сообщение/Документ/тема").InnerText;
			MsgTextBox.Text = xmlHeaders.SelectSingleNode("/Сообщение/Документ/Содержимое").InnerText;
		}
		
		protected override void updateXMLContent()
		{
			// Any exception, such as one from a missing node, is discarded, and
			// updateDocContentXML runs only if both assignments succeed.
			try
			{
				xmlHeaders.SelectSingleNode("/Сообщение/Документ/тема").InnerText = SubjectBox.Text;
				xmlHeaders.SelectSingleNode("/Сообщение/Документ/Содержимое").InnerText = MsgTextBox.Text;
				Document.updateDocContentXML(xmlHeaders);
			}
			catch
			{}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Only adjusts inherited controls: it hides categoryComboBox and label2, turns on word
		/// wrap, and sets the size and caption.
		/// </summary>
		private void InitializeComponent()
		{
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// MsgTextBox
			// 
			this.MsgTextBox.WordWrap = true;
			// 
			// categoryComboBox
			// 
			this.categoryComboBox.Visible = false;
			// 
			// label2
			// 
			this.label2.Enabled = false;
			this.label2.Visible = false;
			// 
			// EditRSLetterForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(499, 457);
			this.Name = "EditRSLetterForm";
			this.Text = "Редактирование письма Респондента в Росстат";
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
