/*
 * Builds a document form for extra organisation details entirely in code: identifiers, contacts,
 * an address sub-editor, and group boxes for the head, the head's identity document, the chief
 * accountant and the bank details. Each field gets an XmlTagName and a Description taken from its
 * row title. Controls are stacked in a scrolling top-down flow panel. Inside group boxes, each row
 * is placed below the lowest existing child, so rows must be added in display order.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Courier.NET.VisualComponents;

namespace MelveLin.engine
{
	/// <summary>
	/// Дополнительные сведения об организации (тип документа "OrgExtInfo"): реквизиты, адрес,
	/// руководитель, главный бухгалтер, банк. Открывается из карточки абонента через CourierSubEdit.
	/// </summary>
	[Courier.NET.engine.CourierDocForm]
	public class OrganizationEditForm : CourierDocumentBaseForm
	{
		public CourierTextBox OGRNEdit, OKPOEdit, OKATOEdit, OkvedEdit, PhoneNumberEdit, EmailEdit;
		public CourierSubEdit AddressEdit;
		public CourierTextBox lastNameTB, firstNameTB, middleNameTB, positionTextBox, inn, passportNumEdit, fmsEdit;
		public CourierComboBox passportType;
		public CourierDatePicker passportDate;
		public CourierGroupBox GlavBuhGroupBox, BankInfoGroupBox, DirectorGroupBox, identityCardGB;
		public CourierTextBox buhLastName, buhFirstName, buhMiddleName, bankName, bankBIK, bankAccount, bankCorrAccount;

		private FlowLayoutPanel mainPanel;

		public OrganizationEditForm()
		{
			DocType = "OrgExtInfo";
			// During plugin loading the constructor stops after setting DocType, so every control
			// field of such an instance stays null.
			if (GenericPluginsManager.pluginsLoadingInProgress) return;
			Text = "Дополнительные сведения об организации";
			ClientSize = new Size(560, 640);
			mainPanel = new FlowLayoutPanel();
			mainPanel.Dock = DockStyle.Fill;
			mainPanel.FlowDirection = FlowDirection.TopDown;
			mainPanel.WrapContents = false;
			mainPanel.AutoScroll = true;

			OGRNEdit = addText(mainPanel, "ОГРН (ОГРНИП):", "OGRN", true);
			OKPOEdit = addText(mainPanel, "ОКПО:", "OKPO", false);
			OKATOEdit = addText(mainPanel, "ОКАТО:", "OKATO", false);
			OkvedEdit = addText(mainPanel, "ОКВЭД:", "OKVED", false);
			PhoneNumberEdit = addText(mainPanel, "Телефон:", "Phone", false);
			EmailEdit = addText(mainPanel, "Адрес эл. почты:", "Email", false);
			AddressEdit = new CourierSubEdit();
			AddressEdit.XmlTagName = "Address";
			AddressEdit.SubEditForm = "Address";
			AddressEdit.Description = "Адрес";
			// One-line template for the sub-editor's summary label, with {$...} placeholders for
			// parts of the address.
			AddressEdit.InfoLabelTemplate = new string[] { "Адрес: {$Index}, {$RegionCode}, {$City} {$Street} {$House}" };
			AddressEdit.Size = new Size(520, 40);
			mainPanel.Controls.Add(AddressEdit);

			// The row count only sets the box height: 22 plus 26 per row, so 5 rows give 152
			// pixels. Rows beyond the declared count would fall outside that height.
			DirectorGroupBox = addGroup(mainPanel, "Руководитель", 5);
			lastNameTB = addText(DirectorGroupBox, "Фамилия:", "LastName1", true);
			firstNameTB = addText(DirectorGroupBox, "Имя:", "FirstName1", true);
			middleNameTB = addText(DirectorGroupBox, "Отчество:", "MiddleName1", false);
			positionTextBox = addText(DirectorGroupBox, "Должность:", "Должность", false);
			inn = addText(DirectorGroupBox, "ИНН:", "ИННФЛ", false);
			// The pattern accepts exactly twelve digits and nothing else.
			inn.CheckPattern = "^[0-9]{12}$";
			passportType = new CourierComboBox();
			passportType.XmlTagName = "PassportType";
			passportType.Description = "Вид документа";
			// Each item holds display text and a code separated by a vertical bar.
			passportType.Items.AddRange(new object[] { "Паспорт гражданина РФ|21", "Иной документ|91" });
			// The combo box already exists before its group box; the next addRow call places it
			// inside the group.
			identityCardGB = addGroup(mainPanel, "Документ, удостоверяющий личность руководителя", 4);
			addRow(identityCardGB, "Документ:", passportType);
			passportNumEdit = addText(identityCardGB, "Серия и номер:", "PassportNum", false);
			passportDate = new CourierDatePicker();
			passportDate.XmlTagName = "PassportDate";
			passportDate.Description = "Дата выдачи";
			addRow(identityCardGB, "Дата выдачи:", passportDate);
			fmsEdit = addText(identityCardGB, "Кем выдан:", "PassportIssuer", false);
			// All identity-document fields are optional. addText already passed false for the text
			// boxes, and this line also covers the combo box and the date picker.
			passportType.Required = passportNumEdit.Required = passportDate.Required = fmsEdit.Required = false;

			GlavBuhGroupBox = addGroup(mainPanel, "Главный бухгалтер", 3);
			buhLastName = addText(GlavBuhGroupBox, "Фамилия:", "LastName2", false);
			buhFirstName = addText(GlavBuhGroupBox, "Имя:", "FirstName2", false);
			buhMiddleName = addText(GlavBuhGroupBox, "Отчество:", "MiddleName2", false);

			BankInfoGroupBox = addGroup(mainPanel, "Банковские реквизиты", 4);
			bankName = addText(BankInfoGroupBox, "Банк:", "BankName", false);
			bankBIK = addText(BankInfoGroupBox, "БИК:", "BIK", false);
			// The pattern accepts exactly nine digits.
			bankBIK.CheckPattern = "^[0-9]{9}$";
			bankAccount = addText(BankInfoGroupBox, "Расчетный счет:", "Account", false);
			bankCorrAccount = addText(BankInfoGroupBox, "Корр. счет:", "CorrAccount", false);

			Controls.Add(mainPanel);
			mainPanel.BringToFront();
		}

		private int rowY(Control parent)
		{
			// In a group box the first row starts 18 pixels down to clear the caption; in any
			// other container it starts at the top.
			int y = parent is GroupBox ? 18 : 0;
			// Each new row goes 3 pixels below the lowest existing child. For example, a child
			// ending at y=38 puts the next row at y=41.
			foreach (Control c in parent.Controls) y = Math.Max(y, c.Bottom + 3);
			return y;
		}

		private void addRow(Control parent, string title, Control field)
		{
			// The flow panel positions only its direct children, so each field gets its own
			// 26-pixel row panel holding the label and the field.
			if (parent is FlowLayoutPanel) {
				Panel row = new Panel();
				row.Size = new Size(520, 26);
				Label l0 = new Label();
				l0.Text = title;
				l0.Location = new Point(0, 4);
				l0.Size = new Size(140, 18);
				field.Location = new Point(145, 0);
				field.Width = 360;
				row.Controls.Add(l0);
				row.Controls.Add(field);
				parent.Controls.Add(row);
				return;
			}
			// Inside a group box the label sits 4 pixels lower than the field, and every field
			// starts at x=145 whatever the title length.
			int y = rowY(parent);
			Label l = new Label();
			l.Text = title;
			l.Location = new Point(8, y + 4);
			l.Size = new Size(135, 18);
			field.Location = new Point(145, y);
			field.Width = 350;
			parent.Controls.Add(l);
			parent.Controls.Add(field);
		}

		private CourierTextBox addText(Control parent, string title, string tag, bool required)
		{
			CourierTextBox tb = new CourierTextBox();
			tb.XmlTagName = tag;
			// The Description is the title without its trailing colon, e.g. "ИНН:" becomes "ИНН".
			tb.Description = title.TrimEnd(':');
			tb.Required = required;
			tb.TrimTextValue = true;
			addRow(parent, title, tb);
			return tb;
		}

		private CourierGroupBox addGroup(Control parent, string title, int rows)
		{
			CourierGroupBox gb = new CourierGroupBox();
			gb.Text = title;
			// No location is set because the flow panel places the box after the previous control.
			gb.Size = new Size(520, 22 + rows * 26);
			parent.Controls.Add(gb);
			return gb;
		}
	}
}
