using System;
using System.Collections.Generic;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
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
			addServerFields();
			if (abonent != null) loadAbonent(abonent);
			// нижняя панель черная под стекло Aero; где его нет (Mono), она получает цвет формы
			if (!MelveLin.w7.W7Utils.isAeroGlassEnabled() && panel1.BackColor == Color.Black) panel1.BackColor = SystemColors.Control;
			// вкладка ЕГРН показывается, только если ее заполнила карточка
			if (tabPageEGRN.Controls.Count == 0) tabControl1.TabPages.Remove(tabPageEGRN);
			if (AdditionalTabControl.TabPages.Count == 0) tabControl1.TabPages.Remove(tabPageExtra);
			// вкладка "Абоненты" - у карточки своей организации
			if (abonent != null && abonent.local) fillSubAbonents();
			else tabControl1.TabPages.Remove(tabPageSubAbonents);
			fillCertificates();
			fillUsers();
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
			if (isNew && abn.local && engine.User != null && !new CourierUser().getByLogin(engine.User.login, abn.Id))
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
			// налоговый орган (получатель документов ФНС) своей карточки не имеет - базовая, как и серверы обмена (ServerFields);
			// учетную запись Сверки создает ее действие (SVERKA_CREATE_ACCOUNT)
			if (!types.Contains("НО")) types.Add("НО");
			foreach (string t in ServerFields.Keys)
				if (!types.Contains(t) && t != "СверкаКлиент") types.Add(t);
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

		private void deleteAbonentButton_Click(object sender, EventArgs e)
		{
			if (abonentsListView.SelectedItems.Count == 0) return;
			CourierAbonent abn = (CourierAbonent)abonentsListView.SelectedItems[0].Tag;
			if (MessageBox.Show(this, "Удалить абонента " + abn.Name + "?", "Удаление", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
			abn.isDeleted = true;
			abn.update();
			fillSubAbonents();
		}
		#endregion

		#region Сертификаты и пользователи абонента
		/// <summary>
		/// Абонент, сохраненный в базе (новый сохраняется после проверки карточки); null - карточка не прошла проверку
		/// </summary>
		private CourierAbonent savedAbonent()
		{
			if (abonent == null || abonent.Id <= 0) {
				if (!validateForm()) return null;
				saveAbonent();
			}
			return abonent;
		}

		protected void fillCertificates()
		{
			certListView.Items.Clear();
			if (abonent == null || abonent.Id <= 0) return;
			foreach (CourierCert c in abonent.getCertificates())
				certListView.Items.Add(new ListViewItem(new[] { c.OwnerFIO, c.EndDate.HasValue ? c.EndDate.Value.ToShortDateString() : "", c.Thumbprint }) { Tag = c });
		}

		/// <summary>
		/// Сертификат cert - пользователю абонента по умолчанию (абоненту без пользователей он создается)
		/// </summary>
		protected void addCertificate(X509Certificate2 cert, bool forEncryption)
		{
			CourierAbonent abn = savedAbonent();
			if (abn == null || cert == null) return;
			if (abn.getCertificateByThumbprint(cert.Thumbprint) != null) {
				showErrorMessage("Сертификат " + cert.Thumbprint + " уже добавлен");
				return;
			}
			CourierUser user = abn.getDefaultUser();
			if (user == null) {
				user = abn.local && Engine.User != null ? new CourierUser { login = Engine.User.login, name = Engine.User.name, abnId = abn.Id }
					: new CourierUser { login = abn.code, name = abn.Name, abnId = abn.Id };
				user.insert();
			}
			// полномочия владельца из прав подписи: свой сертификат подписывает с ними (руководитель, главный бухгалтер, ...),
			// подписи получателя обмены проверяют по ним (представитель ПФР, ОСГС, СФР: ЭЛН, ...)
			int rights = 0;
			using (SelectListItemForm form = new SelectListItemForm { Text = "Полномочия владельца сертификата" }) {
				form.fillColumns("Полномочие");
				form.list.CheckBoxes = true;
				foreach (CourierSignRight r in Engine.SignRights.Rights)
					form.list.Items.Add(new ListViewItem(r.Title) { Tag = r });
				form.list.Columns[0].Width = -1;
				foreach (CourierSignRight right in form.selectItems<CourierSignRight>() ?? new List<CourierSignRight>())
					rights |= right.Flag;
			}
			Dictionary<string, string> dn = ASN1Parser.parse(cert.Subject);
			new CourierCert { UserId = user.Id, Thumbprint = cert.Thumbprint, OwnerFIO = ASN1Parser.getName(dn), OwnerCompany = ASN1Parser.getCompany(dn),
				OwnerEmail = ASN1Parser.getCustomOidValue(dn, "E") ?? "", OwnerPosition = ASN1Parser.getTitle(dn), StartDate = cert.NotBefore, EndDate = cert.NotAfter,
				IsForEncryption = forEncryption, SignRights = rights, CertFile = cert.RawData }.insert();
			fillCertificates();
			fillUsers();
		}

		/// <summary>"Добавить": своей организации - свой сертификат, другому абоненту - из файла</summary>
		private void addCertButton_Click(object sender, EventArgs e)
		{
			if (abonent != null && abonent.local) addCertMyBtn_Click(sender, e);
			else addCertOtherBtn_Click(sender, e);
		}

		/// <summary>Свой сертификат (с закрытым ключом) из хранилища "Личные" - для подписи</summary>
		private void addCertMyBtn_Click(object sender, EventArgs e)
		{
			X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
			X509Certificate2 cert;
			using (SelectListItemForm form = new SelectListItemForm { Text = "Сертификат из хранилища \"Личные\"" }) {
				form.fillColumns("Владелец", "Действителен до", "Отпечаток");
				try {
					store.Open(OpenFlags.ReadOnly);
					foreach (X509Certificate2 c in store.Certificates)
						if (CryptUtils.hasPrivateKey(c))
							form.list.Items.Add(new ListViewItem(new[] { CryptUtils.getCommonName(c), c.NotAfter.ToShortDateString(), c.Thumbprint }) { Tag = c });
				} finally {
					store.Close();
				}
				if (form.list.Items.Count == 0) {
					showErrorMessage("В хранилище \"Личные\" нет сертификатов с закрытым ключом");
					return;
				}
				cert = form.selectItem() as X509Certificate2;
			}
			addCertificate(cert, false);
		}

		/// <summary>Сертификат абонента-получателя из файла - для шифрования</summary>
		private void addCertOtherBtn_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog dlg = new OpenFileDialog { Filter = "Сертификаты (*.cer;*.crt)|*.cer;*.crt|Все файлы|*.*", Title = "Сертификат абонента" }) {
				if (dlg.ShowDialog(this) != DialogResult.OK) return;
				X509Certificate2 cert;
				try {
					cert = new X509Certificate2(dlg.FileName);
				} catch (Exception ex) {
					showErrorMessage("Не удалось прочитать сертификат " + dlg.FileName + ": " + ex.Message);
					return;
				}
				addCertificate(cert, true);
			}
		}

		private void deleteCertButton_Click(object sender, EventArgs e)
		{
			if (certListView.SelectedItems.Count == 0) return;
			CourierCert c = (CourierCert)certListView.SelectedItems[0].Tag;
			if (MessageBox.Show(this, "Удалить сертификат " + c.OwnerFIO + "?", "Удаление", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
			c.delete();
			fillCertificates();
		}

		protected void fillUsers()
		{
			usersListView.Items.Clear();
			if (abonent == null || abonent.Id <= 0) return;
			foreach (CourierUser u in AGenericDBRecord.getAll<CourierUser>("USER_ABN_ID=@param1 AND USER_DELETED=@param2", "USER_LOGIN", abonent.Id, false))
				usersListView.Items.Add(new ListViewItem(new[] { u.login, u.name }) { Tag = u });
		}

		/// <summary>
		/// Логин и имя пользователя u; true - введены
		/// </summary>
		private bool editUser(CourierUser u)
		{
			using (Form f = new Form { Text = "Пользователь", FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent, ClientSize = new Size(320, 100), MinimizeBox = false, MaximizeBox = false }) {
				TextBox login = new TextBox { Text = u.login ?? "", Location = new Point(100, 10), Width = 210 };
				TextBox name = new TextBox { Text = u.name ?? "", Location = new Point(100, 38), Width = 210 };
				Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(150, 68) };
				Button cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Location = new Point(235, 68) };
				f.Controls.AddRange(new Control[] { new Label { Text = "Логин:", Location = new Point(10, 13), AutoSize = true }, login,
					new Label { Text = "Наименование:", Location = new Point(10, 41), AutoSize = true }, name, ok, cancel });
				f.AcceptButton = ok;
				f.CancelButton = cancel;
				if (f.ShowDialog(this) != DialogResult.OK || login.Text.Trim() == "") return false;
				u.login = login.Text.Trim();
				u.name = name.Text.Trim();
				return true;
			}
		}

		private void addUserButton_Click(object sender, EventArgs e)
		{
			CourierAbonent abn = savedAbonent();
			if (abn == null) return;
			CourierUser u = new CourierUser { abnId = abn.Id };
			if (!editUser(u)) return;
			u.insert();
			fillUsers();
		}

		private void editUserButton_Click(object sender, EventArgs e)
		{
			if (usersListView.SelectedItems.Count == 0) return;
			CourierUser u = (CourierUser)usersListView.SelectedItems[0].Tag;
			if (!editUser(u)) return;
			u.update();
			fillUsers();
		}

		private void deleteUserButton_Click(object sender, EventArgs e)
		{
			if (usersListView.SelectedItems.Count == 0) return;
			CourierUser u = (CourierUser)usersListView.SelectedItems[0].Tag;
			if (MessageBox.Show(this, "Удалить пользователя " + u.login + "?", "Удаление", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
			u.isDeleted = true;
			u.update();
			fillUsers();
		}

		/// <summary>Текущий пользователь программы</summary>
		private void editCurrUserBtn_Click(object sender, EventArgs e)
		{
			CourierUser u = Engine.User;
			if (u == null || !editUser(u)) return;
			u.update();
			fillUsers();
		}
		#endregion

		/// <summary>
		/// Серверы обмена, которые обмены ищут по типу абонента, и их свойства на базовой карточке: почтовый сервер
		/// оператора (getMailServer; host, smtpport, pop3port, SSLMode читает обмен по почте), сервер ЦСЦП ПФР и Росстата
		/// (host, port; портальный обмен Росстата берет его и как почтовый сервер), почтовый сервер Сверки и почтовый сервер
		/// Росстата СОЭД (его находит по домену адреса эл. почты почтовый маршрут Росстата). Своим организациям -
		/// то, что читает их обмен, а их карточки не показывают: адрес эл. почты респондента в почтовом маршруте Росстата,
		/// адрес HTTP-портала налогоплательщика (его учетная запись обменивается через портал, CourierAbonentNP.getPortalUrl),
		/// пароль учетной записи Сверки на портале (SverkaHttpExchangeAction; его создает CreateSverkaAccountAction)
		/// </summary>
		public static readonly Dictionary<string, string[]> ServerFields = new Dictionary<string, string[]> {
			{ "Оператор", new[] { "host", "smtpport", "pop3port", "SSLMode" } },
			{ "Сервер CSCP", new[] { "host", "port", "smtpport", "pop3port", "SSLMode" } },
			{ "СверкаСервер", new[] { "host", "smtpport", "pop3port", "SSLMode" } },
			{ "СОЭД", new[] { "host", "smtpport", "pop3port", "SSLMode" } },
			{ "Респондент", new[] { "РосстатEmail" } },
			{ "НП", new[] { "host" } },
			{ "ЕГРН", new[] { "host", "port" } },
			{ "СверкаКлиент", new[] { "Пароль" } },
		};

		/// <summary>
		/// Услуга ЕГРН налогоплательщика (вкладка "ЕГРН"): код абонента ЕГРН, через сервер которого идут запросы
		/// (EGRN_SOS), и пароль, без которого учетная запись в обмене с ЕГРН не участвует (EGRNPWD)
		/// </summary>
		public static readonly string[] EgrnFields = { "EGRN_SOS", "EGRNPWD" };

		/// <summary>
		/// Свойства ServerFields абонента - на вкладке "Дополнительно" его карточки, EgrnFields налогоплательщика - на вкладке "ЕГРН"
		/// </summary>
		private void addServerFields()
		{
			string[] tags;
			if (AbnType == "НП") addFields(tabPageEGRN, EgrnFields);
			if (!ServerFields.TryGetValue(AbnType ?? "", out tags)) return;
			TabPage page = new TabPage(Array.IndexOf(LocalAbnTypes, AbnType) >= 0 ? "Обмен" : "Сервер");
			addFields(page, tags);
			AdditionalTabControl.TabPages.Add(page);
		}

		private static void addFields(Control page, string[] tags)
		{
			for (int i = 0; i < tags.Length; i++) {
				page.Controls.Add(new Label { Text = tags[i] + ":", Location = new Point(8, 12 + i * 28), AutoSize = true });
				page.Controls.Add(new CourierTextBox { XmlTagName = tags[i], Description = tags[i], Location = new Point(110, 9 + i * 28), Width = 250,
					PasswordChar = tags[i].EndsWith("PWD") ? '*' : '\0' });
			}
		}
	}
}
