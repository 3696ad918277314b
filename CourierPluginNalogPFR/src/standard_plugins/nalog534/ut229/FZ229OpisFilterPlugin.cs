/*
 * A document-list filter panel that adds requirement number, requirement date, KND and recipient
 * ID fields to the inherited filter and turns them into a parameterised SQL condition. Edits in
 * these fields and in the inherited date, period and file-name controls all go to one handler that
 * may reload the list. Two helpers fill the recipient field or all fields for the user: a
 * reference-book lookup and a copy from the selected document's headers.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using MelveLin.GUI;
using Courier.NET.standard_plugins;
using System.Data.SqlClient;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.VisualControls;
using MelveLin.engine;
using Courier.NET.GUI;
using MelveLin;
using Courier.NET.Utils;
namespace CourierPluginNalogPFR.standard_plugins.nalog534.ut229 {
	[FilterPlugin]
	public class FZ229OpisFilterPlugin : DefaultFilterPlugin
	{
		private System.Windows.Forms.Label KNDLabel;
		private System.Windows.Forms.TextBox KNDEdit;
		private System.Windows.Forms.Label NumTrebLabel;
		private System.Windows.Forms.TextBox NumTrebEdit;
		private System.Windows.Forms.Label DateTrebLabel;
		/// <summary>
		/// Starts unchecked with its checkbox shown, so the requirement date adds no condition
		/// until the user ticks it.
		/// </summary>
		private System.Windows.Forms.DateTimePicker DateTrebPicker;
		private Button RefAgencyBtn;
		/// <summary>
		/// The designer caps this box at 4 characters, and its value is compared exactly rather
		/// than by LIKE.
		/// </summary>
		private TextBox IdPolBox;
		private Label label9;
		private System.ComponentModel.IContainer components = null;

		public FZ229OpisFilterPlugin() : base()
		{
			InitializeComponent();
			IconsCache ic = new IconsCache();
			// A 16-pixel icon fits inside the 22x22 button set in InitializeComponent.
			RefAgencyBtn.Image = ic.getIcon("kaddressbook.png", 16);
			FileNameEdit.CurrentSearchType = FragmentTextBox.TextSearchTypes.FRAGMENT;
		}
	
		/// <summary>
		/// Each filled field adds one AND condition with a named parameter. The length check keeps
		/// a leading "and" out when the base filter is empty. Number, date and KND match as
		/// substrings through LIKE '%…%', so % or _ typed by the user act as wildcards. ИдПол must
		/// match exactly.
		/// </summary>
		public override string getSQLFilterExpression() {
			string filter = base.getSQLFilterExpression();
			string nomtreb = NumTrebEdit.Text.Trim();
			if (!String.IsNullOrEmpty(nomtreb)) {
				// Example: with an empty base filter and number "12", the result is "[НомФайлДок]
				// LIKE @nomer" with nomer bound to "%12%". If the base filter already has text, "
				// and " is put in front.
				if (filter.Length > 1) filter += " and ";
				filter += "[НомФайлДок] LIKE " + "@nomer";
				parameters.Add("nomer", "%"+nomtreb+"%");
			}
			// The date condition is used only while the picker's checkbox is ticked. It is
			// formatted dd.MM.yyyy to match the stored header text.
			if (DateTrebPicker.Checked) {
				if (filter.Length > 1) filter += " and ";
				filter += "[ДатаФайлДок] LIKE " + "@datatreb";
				// The parameter names are fixed, so each name is added at most once per call.
				parameters.Add("datatreb", "%"+DateTrebPicker.Value.ToString("dd.MM.yyyy")+"%");
			}
			string knd = KNDEdit.Text.Trim();
			if (!String.IsNullOrEmpty(knd)) {
				if (filter.Length > 1) filter += " and ";
				filter += "[КНД_Док] LIKE " + "@knd";
				parameters.Add("knd", "%"+knd+"%");
			}
			string idPol = IdPolBox.Text.Trim();
			if(!string.IsNullOrEmpty(idPol)) {
				if (filter.Length > 1) filter += " and ";
				// Only the trimmed text is bound, so stray spaces around the code do not stop a
				// match.
				filter += "[ИдПол]=" + "@idPol";
				parameters.Add("idPol", idPol);
			}
			return filter;
		}

		/// <summary>
		/// Restores the Contains search mode that the constructor sets, so reset matches the
		/// initial state.
		/// </summary>
		protected override void resetFilter() {
			base.resetFilter();
			NumTrebEdit.Text = "";
			DateTrebPicker.Text = "";
			KNDEdit.Text = "";
			IdPolBox.Text = "";
			FileNameEdit.setSearchType(FragmentTextBox.TextSearchTypes.FRAGMENT);
		}

		/// <summary>
		/// Copies the selected document's headers into the fields. Nothing changes if no document
		/// is selected.
		/// </summary>
		protected override void setFilterFromDoc()
		{
			CourierDocument courierDoc = (CourierDocument)GenericArmGUI.getInstance().getSelectedDocument();
			if (courierDoc == null)
				return;
			// The file name goes into the inner text box of FileNameEdit rather than the composite
			// control.
			FileNameEdit.textBox.Text = courierDoc.filename;
			NumTrebEdit.Text = courierDoc.getHeader("НомФайлДок");
			DateTrebPicker.Text = courierDoc.getHeader("ДатаФайлДок");
			KNDEdit.Text = courierDoc.getHeader("КНД_Док");
			IdPolBox.Text = courierDoc.getHeader("ИдПол");
		}

		/// <summary>
		/// Cancelling the reference lookup leaves the recipient box unchanged.
		/// </summary>
		private void RefAgencyBtn_Click(object sender, EventArgs e) {
			CourierRefEntry re = (GenericArmGUI.getInstance() as CourierGUI).getReferenceEntry("AGENCIES");
			// Only the entry key goes into the box, matching the exact ИдПол comparison in the SQL
			// filter.
			if(re != null) IdPolBox.Text = re.Key;
		}

		/// <summary>
		/// Every edit reloads the list when AutoReloadFilters is on (the default), so each
		/// keystroke can run a query.
		/// </summary>
		private void AnyEditBox_TextChanged(object sender, EventArgs e)
		{
			if (CourierEngine.Instance.getBoolSetting("GUI", "AutoReloadFilters", true))
				reloadDocsList();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			// Designer components are released only on explicit disposal; the base class disposes
			// the rest in both cases.
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.KNDLabel = new System.Windows.Forms.Label();
			this.KNDEdit = new System.Windows.Forms.TextBox();
			this.NumTrebLabel = new System.Windows.Forms.Label();
			this.NumTrebEdit = new System.Windows.Forms.TextBox();
			this.DateTrebLabel = new System.Windows.Forms.Label();
			this.DateTrebPicker = new System.Windows.Forms.DateTimePicker();
			this.RefAgencyBtn = new System.Windows.Forms.Button();
			this.IdPolBox = new System.Windows.Forms.TextBox();
			this.label9 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// searchButton
			// 
			this.searchButton.Location = new System.Drawing.Point(811, 38);
			// 
			// DescBox
			// 
			this.DescBox.Enabled = false;
			this.DescBox.Size = new System.Drawing.Size(482, 20);
			// 
			// dateFromPicker
			// 
			this.dateFromPicker.ValueChanged += new System.EventHandler(this.AnyEditBox_TextChanged);
			// 
			// dateToPicker
			// 
			this.dateToPicker.ValueChanged += new System.EventHandler(this.AnyEditBox_TextChanged);
			// 
			// predefinedPeriodsCB
			// 
			this.predefinedPeriodsCB.SelectedIndexChanged += new System.EventHandler(this.AnyEditBox_TextChanged);
			// 
			// FileNameEdit
			// 
			this.FileNameEdit.Size = new System.Drawing.Size(607, 28);
			this.FileNameEdit.TextBoxTextChanged += new System.EventHandler(this.AnyEditBox_TextChanged);
			// 
			// MenuBtn
			// 
			this.MenuBtn.Location = new System.Drawing.Point(902, 38);
			// 
			// KNDLabel
			// 
			this.KNDLabel.AutoSize = true;
			this.KNDLabel.Location = new System.Drawing.Point(427, 70);
			this.KNDLabel.Name = "KNDLabel";
			this.KNDLabel.Size = new System.Drawing.Size(31, 13);
			this.KNDLabel.TabIndex = 16;
			this.KNDLabel.Text = "КНД";
			// 
			// KNDEdit
			// 
			this.KNDEdit.Location = new System.Drawing.Point(464, 66);
			this.KNDEdit.Name = "KNDEdit";
			this.KNDEdit.Size = new System.Drawing.Size(92, 20);
			this.KNDEdit.TabIndex = 17;
			this.KNDEdit.TextChanged += new System.EventHandler(this.AnyEditBox_TextChanged);
			// 
			// NumTrebLabel
			// 
			this.NumTrebLabel.AutoSize = true;
			this.NumTrebLabel.Location = new System.Drawing.Point(71, 69);
			this.NumTrebLabel.Name = "NumTrebLabel";
			this.NumTrebLabel.Size = new System.Drawing.Size(80, 13);
			this.NumTrebLabel.TabIndex = 18;
			this.NumTrebLabel.Text = "№ требования";
			// 
			// NumTrebEdit
			// 
			this.NumTrebEdit.Location = new System.Drawing.Point(157, 65);
			this.NumTrebEdit.Name = "NumTrebEdit";
			this.NumTrebEdit.Size = new System.Drawing.Size(95, 20);
			this.NumTrebEdit.TabIndex = 19;
			this.NumTrebEdit.TextChanged += new System.EventHandler(this.AnyEditBox_TextChanged);
			// 
			// DateTrebLabel
			// 
			this.DateTrebLabel.AutoSize = true;
			this.DateTrebLabel.Location = new System.Drawing.Point(258, 69);
			this.DateTrebLabel.Name = "DateTrebLabel";
			this.DateTrebLabel.Size = new System.Drawing.Size(62, 13);
			this.DateTrebLabel.TabIndex = 20;
			this.DateTrebLabel.Text = "Дата треб.";
			// 
			// DateTrebPicker
			// 
			this.DateTrebPicker.Checked = false;
			this.DateTrebPicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.DateTrebPicker.Location = new System.Drawing.Point(323, 66);
			this.DateTrebPicker.Name = "DateTrebPicker";
			this.DateTrebPicker.ShowCheckBox = true;
			this.DateTrebPicker.Size = new System.Drawing.Size(96, 20);
			this.DateTrebPicker.TabIndex = 21;
			this.DateTrebPicker.ValueChanged += new System.EventHandler(this.AnyEditBox_TextChanged);
			// 
			// RefAgencyBtn
			// 
			this.RefAgencyBtn.Location = new System.Drawing.Point(677, 65);
			this.RefAgencyBtn.Margin = new System.Windows.Forms.Padding(0);
			this.RefAgencyBtn.Name = "RefAgencyBtn";
			this.RefAgencyBtn.Size = new System.Drawing.Size(22, 22);
			this.RefAgencyBtn.TabIndex = 31;
			this.RefAgencyBtn.UseVisualStyleBackColor = true;
			this.RefAgencyBtn.Click += new System.EventHandler(this.RefAgencyBtn_Click);
			// 
			// IdPolBox
			// 
			this.IdPolBox.Location = new System.Drawing.Point(616, 66);
			this.IdPolBox.MaxLength = 4;
			this.IdPolBox.Name = "IdPolBox";
			this.IdPolBox.Size = new System.Drawing.Size(58, 20);
			this.IdPolBox.TabIndex = 29;
			this.IdPolBox.TextChanged += new System.EventHandler(this.AnyEditBox_TextChanged);
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.label9.Location = new System.Drawing.Point(574, 69);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(41, 13);
			this.label9.TabIndex = 30;
			this.label9.Text = "ИдПол";
			// 
			// FZ229OpisFilterPlugin
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.RefAgencyBtn);
			this.Controls.Add(this.IdPolBox);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.DateTrebPicker);
			this.Controls.Add(this.DateTrebLabel);
			this.Controls.Add(this.NumTrebEdit);
			this.Controls.Add(this.NumTrebLabel);
			this.Controls.Add(this.KNDEdit);
			this.Controls.Add(this.KNDLabel);
			this.Name = "FZ229OpisFilterPlugin";
			this.Size = new System.Drawing.Size(933, 96);
			this.Controls.SetChildIndex(this.KNDLabel, 0);
			this.Controls.SetChildIndex(this.KNDEdit, 0);
			this.Controls.SetChildIndex(this.NumTrebLabel, 0);
			this.Controls.SetChildIndex(this.NumTrebEdit, 0);
			this.Controls.SetChildIndex(this.label1, 0);
			this.Controls.SetChildIndex(this.dateFromPicker, 0);
			this.Controls.SetChildIndex(this.label2, 0);
			this.Controls.SetChildIndex(this.dateToPicker, 0);
			this.Controls.SetChildIndex(this.predefinedPeriodsCB, 0);
			this.Controls.SetChildIndex(this.DescBox, 0);
			this.Controls.SetChildIndex(this.label4, 0);
			this.Controls.SetChildIndex(this.searchButton, 0);
			this.Controls.SetChildIndex(this.filenamelabel, 0);
			this.Controls.SetChildIndex(this.FileNameEdit, 0);
			this.Controls.SetChildIndex(this.MenuBtn, 0);
			this.Controls.SetChildIndex(this.DateTrebLabel, 0);
			this.Controls.SetChildIndex(this.DateTrebPicker, 0);
			this.Controls.SetChildIndex(this.label9, 0);
			this.Controls.SetChildIndex(this.IdPolBox, 0);
			this.Controls.SetChildIndex(this.RefAgencyBtn, 0);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
