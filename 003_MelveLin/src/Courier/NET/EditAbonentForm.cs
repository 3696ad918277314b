using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using Courier.NET.VisualComponents;
using MelveLin.util;

namespace Courier.NET
{
	/// <summary>
	/// Базовая карточка абонента (организации). Наименование, код, адрес и идентификатор
	/// хранятся в полях абонента, поля формы с XmlTagName — в дополнительных сведениях абонента
	/// (узел extInfo). По OK выполняются проверки validateForm(), затем абонент сохраняется.
	/// </summary>
	public partial class EditAbonentForm : Form, ICourierAbnBaseForm
	{
		private CourierEngine engine;
		private CourierAbonent abonent;
		private string abnType = "";

		/// <summary>Проверять, что абонента с таким кодом и типом еще нет</summary>
		protected bool isCheckForDuplicateCodeNeeded = true;

		public EditAbonentForm()
		{
			InitializeComponent();
		}

		public CourierEngine Engine {
			get { return engine ?? CourierEngine.Instance; }
		}

		public virtual string AbnType {
			get { return abnType; }
			set { abnType = value; }
		}

		/// <summary>
		/// Абонент карточки; его данные переносятся в поля формы при ее загрузке (OnLoad), когда
		/// карточки уже заполнили свои списки, или сразу, если форма уже загружена
		/// </summary>
		public CourierAbonent Abonent {
			get { return abonent; }
			set {
				abonent = value;
				if (value != null && formLoaded) loadAbonent(value);
			}
		}
		private bool formLoaded;

		public virtual void init(CourierEngine engine)
		{
			this.engine = engine;
			VisualComponentUtils.initChildControls(this, this);
		}

		public virtual bool edit(CourierAbonent abn)
		{
			Abonent = abn;
			return ShowDialog() == DialogResult.OK;
		}

		protected void showErrorMessage(string message)
		{
			MessageBox.Show(this, message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// Дополнительные сведения абонента (корень extInfo)
		/// </summary>
		protected XmlElement getExtInfoRoot(CourierAbonent abn)
		{
			XmlDocument doc = null;
			try {
				doc = abn.getExtInfoXml();
			} catch {
			}
			if (doc == null || doc.DocumentElement == null) {
				doc = new XmlDocument();
				doc.AppendChild(doc.CreateElement("extInfo"));
			}
			return doc.DocumentElement;
		}

		protected virtual void loadAbonent(CourierAbonent abn)
		{
			nameTextBox.Text = abn.Name ?? "";
			codeTextBox.Text = abn.code ?? "";
			emailTextBox.Text = abn.email ?? "";
			identifierTextBox.Text = abn.subjectIdentifier ?? "";
			AbnCardTextEdit.Text = abn.CardId ?? "";
			blockedCheckBox.Checked = abn.isBlocked;
			if (!String.IsNullOrEmpty(abn.type)) typeComboBox.Text = abn.type;
			XmlElement root = getExtInfoRoot(abn);
			VisualComponentUtils.restoreControlsState(this, root);
			loadStateCustom(root);
		}

		public virtual void loadStateCustom(XmlNode docNode)
		{
		}

		public virtual void saveStateCustom(XmlNode docNode)
		{
		}

		/// <summary>
		/// Перенести значения формы в абонента (поля абонента и дополнительные сведения docElem)
		/// </summary>
		protected virtual void setAbonentParams(XmlElement docElem, CourierAbonent abonent)
		{
			abonent.Name = nameTextBox.Text.Trim();
			abonent.code = codeTextBox.Text.Trim();
			abonent.email = emailTextBox.Text.Trim();
			abonent.subjectIdentifier = identifierTextBox.Text.Trim();
			abonent.CardId = AbnCardTextEdit.Text.Trim();
			abonent.isBlocked = blockedCheckBox.Checked;
			if (String.IsNullOrEmpty(abonent.type)) abonent.type = AbnType;
			abonent.extendedInfo = docElem.OwnerDocument.OuterXml;
		}

		protected virtual bool checkAbnCode(string val)
		{
			return true;
		}

		/// <summary>
		/// Проверка карточки: наименование, код, адрес, поля формы по их правилам
		/// </summary>
		protected virtual bool validateForm()
		{
			string errors = "";
			nameErrorLabel.Visible = codeErrorLabel.Visible = emailErrorLabel.Visible = false;
			if (nameTextBox.Text.Trim() == "") {
				errors += "Не заполнено наименование\r\n";
				nameErrorLabel.Visible = true;
			}
			string code = codeTextBox.Text.Trim();
			if (code == "" || !checkAbnCode(code)) {
				errors += (code == "" ? "Не заполнен код" : "Неверный код: " + code) + "\r\n";
				codeErrorLabel.Visible = true;
			}
			string email = emailTextBox.Text.Trim();
			if (emailTextBox.Visible && email != "" && !Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+$")) {
				errors += "Неверный адрес электронной почты: " + email + "\r\n";
				emailErrorLabel.Visible = true;
			}
			string fieldErrors;
			if (!VisualComponentUtils.checkControls(this, out fieldErrors)) errors += fieldErrors;
			if (errors == "" && isCheckForDuplicateCodeNeeded && code != "" && isDuplicateCode(code)) {
				errors += "Абонент типа " + AbnType + " с кодом " + code + " уже существует\r\n";
				codeErrorLabel.Visible = true;
			}
			if (errors != "") {
				showErrorMessage("Устраните следующие ошибки:\r\n" + errors);
				return false;
			}
			return true;
		}

		private bool isDuplicateCode(string code)
		{
			try {
				int id = abonent == null ? 0 : abonent.Id;
				int? other = DBHelper.executeScalar<int?>("SELECT MAX(ABN_ID) FROM ABONENTS WHERE ABN_CODE=@param1 AND ABN_TYPE=@param2 AND ABN_DELETED=0 AND ABN_ID<>@param3",
					code, AbnType, id);
				return other != null;
			} catch {
				return false;
			}
		}

		protected virtual void updateAbonentSettings()
		{
		}

		protected virtual string getRegPortalUrl()
		{
			return "";
		}

		protected virtual void afterAbonentUpdated()
		{
		}

		/// <summary>
		/// Передать регистрационные данные абонента на портал getRegPortalUrl()
		/// </summary>
		protected void updateRegDataOnPortal()
		{
			string url = getRegPortalUrl();
			if (String.IsNullOrEmpty(url) || abonent == null) return;
			Engine.performAction("UPDATE_REG_DATA_ON_PORTAL " + abonent.Id);
		}

		/// <summary>
		/// Записать карточку в абонента и в базу
		/// </summary>
		public void saveAbonent()
		{
			if (abonent == null) {
				abonent = new CourierAbonent();
				abonent.type = AbnType;
			}
			XmlElement root = getExtInfoRoot(abonent);
			VisualComponentUtils.saveControlsState(this, root);
			saveStateCustom(root);
			setAbonentParams(root, abonent);
			if (abonent.Id <= 0) abonent.insert();
			else abonent.update();
			updateAbonentSettings();
			afterAbonentUpdated();
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			if (!validateForm()) return;
			saveAbonent();
			DialogResult = DialogResult.OK;
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			formLoaded = true;
			if (abonent != null) loadAbonent(abonent);
			// нижняя панель черная под стекло Aero; где его нет (Mono), она получает цвет формы
			if (!MelveLin.w7.W7Utils.isAeroGlassEnabled() && panel1.BackColor == Color.Black) panel1.BackColor = SystemColors.Control;
			// вкладка ЕГРН показывается, только если ее заполнила карточка
			if (tabPageEGRN.Controls.Count == 0) tabControl1.TabPages.Remove(tabPageEGRN);
			if (AdditionalTabControl.TabPages.Count == 0) tabControl1.TabPages.Remove(tabPageExtra);
			// вкладка "Абоненты" - у карточки своей организации
			if (abonent != null && abonent.local) fillSubAbonents();
			else tabControl1.TabPages.Remove(tabPageSubAbonents);
		}

		#region Абоненты базы
		/// <summary>Типы своих организаций: новый абонент такого типа - своя организация (local) с пользователем</summary>
		public static readonly string[] LocalAbnTypes = { "НП", "Страхователь", "КлиентФСС", "Респондент" };

		/// <summary>
		/// Карточка абонента abn: зарегистрированная для его типа или базовая. Новая своя организация получает
		/// пользователя с логином текущего, чтобы на нее можно было сменить учетную запись.
		/// </summary>
		/// <returns>true, если карточка сохранена</returns>
		public static bool editAbonent(CourierEngine engine, CourierAbonent abn)
		{
			bool isNew = abn.Id <= 0;
			ICourierAbnBaseForm card = engine.PluginsManager.getAbonentEditFormPlugin(abn) ?? new EditAbonentForm { AbnType = abn.type };
			card.init(engine);
			if (!card.edit(abn) || abn.Id <= 0)
				return false;
			if (isNew && abn.local && engine.User != null)
				new CourierUser { login = engine.User.login, name = engine.User.name, abnId = abn.Id }.insert();
			return true;
		}

		/// <summary>
		/// Список абонентов базы (кроме самой организации) на вкладке "Абоненты"
		/// </summary>
		protected void fillSubAbonents()
		{
			abonentsListView.Items.Clear();
			foreach (CourierAbonent abn in AGenericDBRecord.getAll<CourierAbonent>("ABN_DELETED=@param1 AND ABN_ID<>@param2", "ABN_TYPE, ABN_NAME", false, abonent.Id))
				abonentsListView.Items.Add(new ListViewItem(new[] { abn.Name, abn.type, abn.code }) { Tag = abn });
		}

		private void abonentsListView_DoubleClick(object sender, EventArgs e)
		{
			if (abonentsListView.SelectedItems.Count > 0 && editAbonent(Engine, (CourierAbonent)abonentsListView.SelectedItems[0].Tag))
				fillSubAbonents();
		}

		/// <summary>
		/// Новый абонент типа, выбранного из типов зарегистрированных карточек
		/// </summary>
		private void addAbonentButton_Click(object sender, EventArgs e)
		{
			List<string> types = new List<string>(Engine.PluginsManager.getRegisteredKeys("abnform"));
			types.Remove("");
			types.Sort();
			string type;
			using (SelectListItemForm form = new SelectListItemForm { Text = "Тип нового абонента" }) {
				form.fillColumns("Тип абонента");
				foreach (string t in types)
					form.list.Items.Add(new ListViewItem(t) { Tag = t });
				type = form.selectItem() as string;
			}
			if (type != null && editAbonent(Engine, new CourierAbonent { type = type, local = Array.IndexOf(LocalAbnTypes, type) >= 0 }))
				fillSubAbonents();
		}
		#endregion
	}
}
