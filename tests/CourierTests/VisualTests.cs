using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Courier.NET;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using Courier.NET.VisualComponents;
using MelveLin.DB;
using Xunit;

// the tests share static state of the program (database adapter, engine instance): one at a time

namespace CourierTests
{
	/// <summary>
	/// Field checks and binding of the visual components; the taxpayer's card (first-commit TaxpayerEditForm) on a new database
	/// </summary>
	[Collection("database")]
	public class VisualTests : IDisposable
	{
		public void Dispose()
		{
			AGenericDBRecord.Adapter = null;
			if (tempDir != null) try { Directory.Delete(tempDir, true); } catch (IOException) { }
		}

		private static Panel formWith(params Control[] controls)
		{
			Panel p = new Panel();
			p.Controls.AddRange(controls);
			return p;
		}

		[Fact]
		public void EmptyRequiredFieldIsRefusedWithItsName()
		{
			CourierTextBox inn = new CourierTextBox() { XmlTagName = "INN", Description = "ИНН", Required = true };
			string errors;
			Assert.False(VisualComponentUtils.checkControls(formWith(inn), out errors));
			Assert.Contains("ИНН", errors);
			inn.Text = "7701000000";
			Assert.True(VisualComponentUtils.checkControls(formWith(inn), out errors));
		}

		[Fact]
		public void ValueNotMatchingPatternIsRefused()
		{
			CourierTextBox kpp = new CourierTextBox() { XmlTagName = "KPP", Description = "КПП", CheckPattern = "^\\d{9}$", Text = "12A" };
			string msg;
			Assert.False(kpp.check(out msg));
			Assert.Contains("КПП", msg);
		}

		[Fact]
		public void DisabledFieldIsNotChecked()
		{
			CourierTextBox f = new CourierTextBox() { XmlTagName = "F", Required = true, Enabled = false };
			string errors;
			Assert.True(VisualComponentUtils.checkControls(formWith(f), out errors));
		}

		[Fact]
		public void ControlWritesValueToNamedFieldAndReadsItBack()
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("Документ");
			doc.AppendChild(root);
			CourierTextBox name = new CourierTextBox() { XmlTagName = "OrgName", Text = "ООО Ромашка" };
			VisualComponentUtils.saveControlsState(formWith(name), root);
			Assert.Equal("ООО Ромашка", VisualComponentUtils.readField(root, "OrgName"));
			CourierTextBox other = new CourierTextBox() { XmlTagName = "OrgName" };
			VisualComponentUtils.restoreControlsState(formWith(other), root);
			Assert.Equal("ООО Ромашка", other.Text);
		}
		private string tempDir;

		/// <summary>
		/// The program folder the build writes (bin/ with Plugins/ and config/)
		/// </summary>
		private static string programDir()
		{
			for (string d = AppDomain.CurrentDomain.BaseDirectory; d != null; d = Path.GetDirectoryName(d.TrimEnd(Path.DirectorySeparatorChar))) {
				string bin = Path.Combine(d, "bin");
				if (Directory.Exists(Path.Combine(bin, "config")) && Directory.Exists(Path.Combine(bin, "Plugins")))
					return bin;
			}
			return Path.GetDirectoryName(typeof(Program).Assembly.Location);
		}

		/// <summary>
		/// Engine with a user on a new single-user database, as the cards find it at run time
		/// </summary>
		private CourierEngine engineOnNewDB()
		{
			tempDir = Path.Combine(Path.GetTempPath(), "courier_visual_" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(tempDir);
			CourierDBAdapter adapter = CourierDBConnFactory.getDBAdapter("SQLCE", "Data Source=" + Path.Combine(tempDir, "courier6.sdf"), "", "");
			Assert.True(CourierDBConnFactory.ensureSchema(adapter));
			AGenericDBRecord.Adapter = adapter;
			MelveLin.util.DBHelper.dbFactory = System.Data.SqlServerCe.SqlCeProviderFactory.Instance;
			MelveLin.util.DBHelper.ConnectionString = adapter.ConnectionString;
			MelveLin.util.DBHelper.DBEngine = null;
			CourierEngine engine = Program.createEngine(programDir());
			Program.startEngine(engine);
			engine.setUserWithoutRelogin(new CourierUser() { login = "admin", name = "Администратор" });
			return engine;
		}

		[Fact]
		public void TaxpayerCardRefusesEmptyKppOfOrganisationAndSavesTheTaxpayer()
		{
			CourierEngine engine = engineOnNewDB();
			using (TaxpayerEditForm card = new TaxpayerEditForm()) {
				card.init(engine);
				card.nameTextBox.Text = "ООО Ромашка";
				card.codeTextBox.Text = "7701000001";
				card.TaxCodeBox.Text = "7701";
				string errors;
				// 10-digit INN: an organisation, whose KPP the card makes required
				Assert.False(VisualComponentUtils.checkControls(card, out errors));
				Assert.Contains("КПП", errors);

				card.KPPEditBox.Text = "770101001";
				// the address in the organisation's details ("Изменить...") is edited in its own form
				MelveLin.engine.OrganizationEditForm details = (MelveLin.engine.OrganizationEditForm)card.AbnExtInfo.subEditForm;
				Assert.IsType<CourierPluginNalogPFR.AddressEditForm>(details.AddressEdit.subEditForm);
				// the account's portal (Дополнительно → Обмен), through which its exchange goes; the ЕГРН server's code and
				// the password (tab ЕГРН), which the ЕГРН request and exchange read
				card.Show();
				foreach (ICourierVisualComponent f in VisualComponentUtils.getAllDatafieldControls(card))
					if (f.XmlTagName == "host") f.setValue("http://127.0.0.1:8090/SOEDHttpPortal");
					else if (f.XmlTagName == "EGRN_SOS" || f.XmlTagName == "EGRNPWD") f.setValue("EGRN");
				card.saveAbonent();
			}
			CourierAbonent saved = AGenericDBRecord.get<CourierAbonent>("ABN_CODE=@param1", "7701000001");
			Assert.NotNull(saved);
			Assert.True(CourierPluginNalogPFR.standard_plugins.nalog534.Nalog534MailExchangeAction.isAccountForPortal(saved));
			Assert.Equal("EGRN", saved.getExtProperty(CourierPluginNalogPFR.standard_plugins.egrul.EGRULIPConsts.EXT_PROPERTY_EGRN_SOS));
			Assert.Equal("EGRN", saved.getExtProperty(CourierPluginNalogPFR.standard_plugins.egrul.EGRULIPConsts.EXT_PROPERTY_EGRN_PWD));
			Assert.Equal("НП", saved.type);
			Assert.Equal("ООО Ромашка", saved.Name);
			Assert.Equal("770101001", saved.getExtProperty("КПП"));
			Assert.Equal("7701", saved.getExtProperty("КодНО"));
		}

		/// <summary>
		/// The operator's mail server on the base card: its address and ports are the properties the mail exchange reads
		/// </summary>
		[Fact]
		public void MailServerCardKeepsTheAddressTheExchangeReads()
		{
			engineOnNewDB();
			CourierAbonent server = new CourierAbonent { type = "Оператор" };
			using (EditAbonentForm card = new EditAbonentForm { AbnType = "Оператор" }) {
				card.init(CourierEngine.Instance);
				card.Abonent = server;
				card.Show();
				card.nameTextBox.Text = "Оператор";
				card.codeTextBox.Text = "2AE";
				foreach (ICourierVisualComponent f in VisualComponentUtils.getAllDatafieldControls(card))
					if (f.XmlTagName == "host" || f.XmlTagName == "smtpport") f.setValue(f.XmlTagName == "host" ? "127.0.0.1" : "2525");
				card.saveAbonent();
			}
			CourierAbonent saved = AGenericDBRecord.get<CourierAbonent>("ABN_ID=@param1", server.Id);
			Assert.Equal("127.0.0.1", saved.getExtProperty("host"));
			Assert.Equal("2525", saved.getExtProperty("smtpport"));
		}

		/// <summary>
		/// The Rosstat mail route finds the respondent's Rosstat e-mail (РосстатEmail, on its card's Дополнительно tab) and
		/// by its domain the Rosstat mail server (СОЭД, base card); the office's card (Росстат) shows its e-mail, to which
		/// the portal posts
		/// </summary>
		[Fact]
		public void RosstatMailRouteFindsTheEmailAndServerTypedOnTheCards()
		{
			CourierEngine engine = engineOnNewDB();
			CourierAbonent respondent = new CourierAbonent { type = "Респондент", local = true }, soed = new CourierAbonent { type = "СОЭД" };
			bool officeEmailShown = false;
			foreach (CourierAbonent abn in new[] { respondent, soed, new CourierAbonent { type = "Росстат" } })
				using (EditAbonentForm card = (EditAbonentForm)engine.PluginsManager.getAbonentEditFormPlugin(abn) ?? new EditAbonentForm { AbnType = abn.type }) {
					card.init(engine);
					card.Abonent = abn;
					card.Show();
					officeEmailShown = card.emailTextBox.Visible;
					card.nameTextBox.Text = abn.type;
					card.codeTextBox.Text = abn == soed ? "SOED" : "12345678";
					card.emailTextBox.Text = abn == soed ? "soed@rosstat.example" : "";
					foreach (ICourierVisualComponent f in VisualComponentUtils.getAllDatafieldControls(card))
						if (f.XmlTagName == "РосстатEmail") f.setValue("12345678@rosstat.example");
					if (abn.type != "Росстат") card.saveAbonent();
				}
			Assert.True(officeEmailShown, "the office's card hides its e-mail");
			CourierAbonent saved = AGenericDBRecord.get<CourierAbonent>("ABN_ID=@param1", respondent.Id);
			Assert.Equal(soed.Id, CourierPluginNalogPFR.standard_plugins.rosstat.RSMailExchangeAction.getMailServerForRosstat(saved).Id);
		}

		/// <summary>
		/// The log monitor (opened by the autoscript actions) lists what the program logged since its start
		/// </summary>
		[Fact]
		public void LogMonitorShowsWhatTheProgramLogged()
		{
			CourierEngine engine = Program.createEngine(programDir());
			Program.startEngine(engine);
			string mark = "проверка монитора " + Guid.NewGuid().ToString("N");
			MelveLin.util.RennefenLogger.warn(mark);
			using (MelveLin.GUI.LogMonitorForm monitor = new MelveLin.GUI.LogMonitorForm()) {
				monitor.refresh();
				ListView list = (ListView)monitor.Controls.Find("logList", true)[0];
				var rows = System.Linq.Enumerable.Cast<ListViewItem>(list.Items);
				Assert.Contains(rows, i => i.SubItems[1].Text == "WARN" && i.SubItems[2].Text == mark);
				Assert.Contains(rows, i => i.SubItems[1].Text == "INFO" && i.SubItems[2].Text.StartsWith("Загружено действий"));
			}
		}

		/// <summary>
		/// Every organisation card registered by the plug-ins ([CourierAbnForm]) opens for a new abonent of its type,
		/// refuses its empty required fields with their names, takes what is typed and saves the abonent
		/// </summary>
		[Fact]
		public void EachOrganisationCardRefusesEmptyRequiredFieldsAndSaves()
		{
			CourierEngine engine = engineOnNewDB();
			var types = new System.Collections.Generic.List<string>(engine.PluginsManager.getRegisteredKeys("abnform"));
			// the own organisation's cards: taxpayer, insurant, FSS and Rosstat clients, representative, principal
			foreach (string t in new[] { "НП", "Страхователь", "КлиентФСС", "Респондент", "ПредстЛицо", "Доверитель" })
				Assert.True(types.Contains(t), t + " not in " + String.Join(", ", types));
			// those whose required fields are on the card's first page
			string[] orgCards = { "НП", "Страхователь", "ПредстЛицо", "Доверитель" };
			int n = 0;
			foreach (string type in types) {
				using (EditAbonentForm card = (EditAbonentForm)engine.PluginsManager.getAbonentEditFormPlugin(new CourierAbonent { type = type })) {
					card.init(engine);
					string errors;
					bool ok = VisualComponentUtils.checkControls(card, out errors);
					if (Array.IndexOf(orgCards, type) >= 0) {
						Assert.True(!ok, "card " + type + " (" + card.GetType().Name + ") accepted empty fields");
						Assert.Contains("Не заполнено обязательное поле", errors);
					}
					card.nameTextBox.Text = "Абонент " + type;
					card.codeTextBox.Text = "77010000" + (10 + n++);
					// the social-insurance client's SFR number, which SEDO messages carry
					if (type == "КлиентФСС") card.Controls.Find("RegNumSFREdit", true)[0].Text = "7701000099";
					card.saveAbonent();
				}
				CourierAbonent saved = AGenericDBRecord.get<CourierAbonent>("ABN_NAME=@param1", "Абонент " + type);
				Assert.NotNull(saved);
				Assert.Equal(type, saved.type);
				if (type == "КлиентФСС") Assert.Equal("7701000099", CourierAbonentFSSClient.getRegNumSFRorOldRegNumFSS(saved));
			}
		}

		/// <summary>
		/// The representative's card hides the own-reporting warrant choice it inherits from the taxpayer's card: that field
		/// is not asked for, while the warrant number on the card's other tab is
		/// </summary>
		[Fact]
		public void RepresentativeCardDoesNotAskForTheFieldItHides()
		{
			CourierEngine engine = engineOnNewDB();
			using (EditAbonentForm card = (EditAbonentForm)engine.PluginsManager.getAbonentEditFormPlugin(new CourierAbonent { type = "ПредстЛицо" })) {
				card.init(engine);
				string errors;
				Assert.False(VisualComponentUtils.checkControls(card, out errors));
				Assert.DoesNotContain("ДоверНаСвоюНБО", errors);
				Assert.Contains("Номер доверенности", errors);
			}
		}

		/// <summary>
		/// The program started as Main does on a new database: the first organisation (taxpayer) made at the first login, then
		/// Сервис → Карточка организации (ORG_CARD) run from the main window. Each modal window that comes on top is given to
		/// answer with the number of times it came on top (a third time it is cancelled).
		/// </summary>
		private CourierEngine runOrgCardFromStart(Action<Form, int> answer)
		{
			return runFromStart(main => main.runAction("ORG_CARD"), answer);
		}

		/// <summary>
		/// The same start, then work done in the program's main window
		/// </summary>
		private CourierEngine runFromStart(Action<CourierNETMainForm> work, Action<Form, int> answer)
		{
			tempDir = Path.Combine(Path.GetTempPath(), "courier_visual_" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(tempDir);
			CourierEngine engine = Program.createEngine(programDir());
			CourierDBAdapter adapter = CourierDBConnFactory.getDBAdapter("SQLCE", "Data Source=" + Path.Combine(tempDir, "courier6.sdf"), "", "");
			Program.openDatabase(engine, adapter);
			AGenericDBRecord.Adapter = adapter;
			Program.startEngine(engine);
			bool firstOrg = true;
			var acted = new System.Collections.Generic.Dictionary<Form, int>();
			using (Timer timer = new Timer { Interval = 50 }) {
				Form last = null;
				timer.Tick += (s, e) => {
					Form f = System.Linq.Enumerable.LastOrDefault(System.Linq.Enumerable.Cast<Form>(Application.OpenForms), x => x.Modal && x.Visible);
					if (f == null || f == last) return;
					last = f;
					acted[f] = acted.ContainsKey(f) ? acted[f] + 1 : 1;
					if (acted[f] > 2)
						f.DialogResult = DialogResult.Cancel;
					else if (f is TaxpayerEditForm && firstOrg) {
						TaxpayerEditForm np = (TaxpayerEditForm)f;
						np.nameTextBox.Text = "ООО Ромашка";
						np.codeTextBox.Text = "7701000001";
						np.TaxCodeBox.Text = "7701";
						np.KPPEditBox.Text = "770101001";
						np.saveAbonent();
						f.DialogResult = DialogResult.OK;
					} else
						answer(f, acted[f]);
				};
				timer.Start();
				Assert.True(Program.createFirstOrganization(engine, "admin"));
				firstOrg = false;
				string login = "admin";
				Assert.True(engine.switchUserAccount(ref login, engine.getLocalAbonents()[0].Id));
				using (CourierNETMainForm main = new CourierNETMainForm(engine, engine.getGUI())) {
					engine.getGUI().setMainForm(main);
					engine.getGUI().initMainForm(Program.ConfigDir);
					work(main);
				}
			}
			return engine;
		}

		/// <summary>
		/// From the program's start: on the organisation card's tab Абоненты (ORG_CARD) a new insurant is added through
		/// the type chooser, typed and saved with the card's OK; it is listed there and is an own organisation the login can
		/// switch to
		/// </summary>
		[Fact]
		public void InsurantIsAddedFromTheOrganisationCardAndTheLoginSwitchesToIt()
		{
			bool listed = false;
			var offered = new System.Collections.Generic.List<string>();
			var messages = new System.Collections.Generic.List<string>();
			CourierEngine engine = runOrgCardFromStart((f, times) => {
				EditAbonentForm card = f as EditAbonentForm;
				if (f is TaxpayerEditForm) {
					listed = System.Linq.Enumerable.Any(System.Linq.Enumerable.Cast<ListViewItem>(card.abonentsListView.Items), i => i.SubItems[1].Text == "Страхователь");
					if (listed)
						f.DialogResult = DialogResult.Cancel;
					else {
						card.tabControl1.SelectedTab = card.tabPageSubAbonents;
						f.BeginInvoke((MethodInvoker)card.addAbonentButton.PerformClick);
					}
				} else if (f is Courier.NET.GUI.SelectListItemForm) {
					foreach (ListViewItem i in ((Courier.NET.GUI.SelectListItemForm)f).list.Items) {
						offered.Add(i.Text);
						i.Selected = (string)i.Tag == "Страхователь";
					}
					f.DialogResult = DialogResult.OK;
				} else if (card != null) {
					card.nameTextBox.Text = "ООО Ромашка";
					card.codeTextBox.Text = "087-001-000001";
					card.Controls.Find("TargetPFRCodeEdit", true)[0].Text = "087-001";
					card.Controls.Find("cscspPwdBox", true)[0].Text = "secret";
					card.Controls.Find("KPPTextBox", true)[0].Text = "770101001";
					f.BeginInvoke((MethodInvoker)card.okButton.PerformClick);
				} else {
					messages.Add(f.Text + ": " + String.Join(" ", System.Linq.Enumerable.Select(f.GetType().GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance), fi => fi.GetValue(f) as string)));
					f.DialogResult = DialogResult.OK;
				}
			});
			foreach (string t in new[] { "НП", "Страхователь", "КлиентФСС", "Респондент", "ПФР", "ПредстЛицо", "Доверитель" })
				Assert.Contains(t, offered);
			CourierAbonent insurant = AGenericDBRecord.get<CourierAbonent>("ABN_TYPE=@param1", "Страхователь");
			Assert.True(insurant != null, String.Join(" | ", messages));
			Assert.Equal("087-001-000001", insurant.code);
			Assert.Equal("087-001", insurant.getExtProperty("КодУчасткаПФР"));
			Assert.True(listed, "the card's tab Абоненты does not list the new insurant");
			string user = "admin";
			Assert.True(engine.switchUserAccount(ref user, insurant.Id));
			Assert.Equal("Страхователь", engine.LocalOrganization.type);
		}

		/// <summary>
		/// The tax office is added from the organisation card (Абоненты -> Добавить -> НО) with its certificate from a .cer file
		/// (the card's "Другой"); the program's encryption path (getCertificatesForCrypting) finds it. The certificate's owner
		/// gets the rights checked in the rights chooser, which offers those the exchanges check on a reply (PFR 8, Rosstat 512,
		/// the fund's services 4096/8192/16384)
		/// </summary>
		[Fact]
		public void TaxOfficeCertificateIsAddedFromAFileOnItsCard()
		{
			var cert = TransportTests.makeGostCert("ИФНС 7701");
			var rights = new System.Collections.Generic.List<int>();
			runOrgCardFromStart((f, times) => {
				EditAbonentForm card = f as EditAbonentForm;
				if (f is TaxpayerEditForm && times == 1) {
					card.tabControl1.SelectedTab = card.tabPageSubAbonents;
					f.BeginInvoke((MethodInvoker)card.addAbonentButton.PerformClick);
				} else if (f is Courier.NET.GUI.SelectListItemForm && ((Courier.NET.GUI.SelectListItemForm)f).list.CheckBoxes) {
					foreach (ListViewItem i in ((Courier.NET.GUI.SelectListItemForm)f).list.Items) {
						rights.Add(((CourierSignRight)i.Tag).Flag);
						i.Checked = ((CourierSignRight)i.Tag).Flag == 8 || ((CourierSignRight)i.Tag).Flag == 512;
					}
					f.DialogResult = DialogResult.OK;
				} else if (f is Courier.NET.GUI.SelectListItemForm) {
					foreach (ListViewItem i in ((Courier.NET.GUI.SelectListItemForm)f).list.Items)
						i.Selected = (string)i.Tag == "НО";
					f.DialogResult = DialogResult.OK;
				} else if (card != null && times == 1) {
					card.nameTextBox.Text = "ИФНС 7701";
					card.codeTextBox.Text = "7701";
					card.tabControl1.SelectedTab = card.certs;
					f.BeginInvoke((MethodInvoker)card.addCertOtherBtn.PerformClick);
				} else if (card != null)
					f.BeginInvoke((MethodInvoker)(card.certListView.Items.Count == 1 ? card.okButton : card.cancelButton).PerformClick);
				else if (f.AcceptButton != null) {
					// the file dialog: the file's path in its name box, then its Open button
					string cerFile = Path.Combine(tempDir, "ifns7701.cer");
					File.WriteAllBytes(cerFile, cert.RawData);
					foreach (ComboBox box in System.Linq.Enumerable.OfType<ComboBox>(allControls(f)))
						if (box.GetType() == typeof(ComboBox) && box.DropDownStyle == ComboBoxStyle.DropDown) box.Text = cerFile;
					f.BeginInvoke((MethodInvoker)f.AcceptButton.PerformClick);
				} else
					f.DialogResult = DialogResult.Cancel;
			});
			CourierAbonent taxOffice = AGenericDBRecord.get<CourierAbonent>("ABN_TYPE=@param1 AND ABN_CODE=@param2", "НО", "7701");
			Assert.NotNull(taxOffice);
			CourierCert found = Assert.Single(taxOffice.getCertificatesForCrypting());
			Assert.Equal(cert.Thumbprint, found.Thumbprint);
			Assert.True(found.IsForEncryption);
			Assert.Equal("ИФНС 7701", found.OwnerFIO);
			Assert.Equal(cert.RawData, found.getX509Certificate().RawData);
			Assert.Equal(8 | 512, found.SignRights);
			foreach (int r in new[] { 8, 512, 4096, 8192, 16384 })
				Assert.Contains(r, rights);
		}

		/// <summary>
		/// Exchange servers and the fund are added from the organisation card (Абоненты -> Добавить, as the exchanges find
		/// them by type): the CSCP server with its address on the base card, which the Rosstat route finds by the prefix of
		/// the respondent's identifier; the fund's card shows and saves its code and Form-4 portal (FSSSite)
		/// </summary>
		[Fact]
		public void CscpServerAndFundAreAddedFromTheOrganisationCard()
		{
			string[] toAdd = { "Сервер CSCP", "ФСС" };
			int added = 0;
			bool fundFieldsShown = false;
			var offered = new System.Collections.Generic.List<string>();
			runOrgCardFromStart((f, times) => {
				EditAbonentForm card = f as EditAbonentForm;
				if (f is TaxpayerEditForm && added < toAdd.Length) {
					card.tabControl1.SelectedTab = card.tabPageSubAbonents;
					f.BeginInvoke((MethodInvoker)card.addAbonentButton.PerformClick);
				} else if (f is Courier.NET.GUI.SelectListItemForm) {
					foreach (ListViewItem i in ((Courier.NET.GUI.SelectListItemForm)f).list.Items) {
						offered.Add(i.Text);
						i.Selected = i.Text == toAdd[added];
					}
					f.DialogResult = DialogResult.OK;
				} else if (card != null && !(f is TaxpayerEditForm)) {
					card.nameTextBox.Text = toAdd[added];
					card.codeTextBox.Text = added == 0 ? "NWUDC" : "fss";
					foreach (ICourierVisualComponent c in VisualComponentUtils.getAllDatafieldControls(card))
						if (c.XmlTagName == "host" || c.XmlTagName == "port") c.setValue(c.XmlTagName == "host" ? "127.0.0.1" : "8092");
						else if (c.XmlTagName == "FSSSite") {
							fundFieldsShown = ((Control)c).Visible && card.codeTextBox.Visible;
							c.setValue("http://127.0.0.1:8091");
						}
					added++;
					f.BeginInvoke((MethodInvoker)card.okButton.PerformClick);
				} else
					f.DialogResult = DialogResult.Cancel;
			});
			Assert.Contains("СверкаСервер", offered);
			CourierAbonent server = AGenericDBRecord.get<CourierAbonent>("ABN_TYPE=@param1", "Сервер CSCP");
			Assert.NotNull(server);
			Assert.Equal("8092", server.getExtProperty("port"));
			Assert.Equal(server.Id, CourierPluginNalogPFR.standard_plugins.rosstat.RSMailExchangeAction.getServerForRosstat(new CourierAbonent { subjectIdentifier = "NWUDC.12345678" }).Id);
			CourierAbonent fund = AGenericDBRecord.get<CourierAbonent>("ABN_TYPE=@param1", "ФСС");
			Assert.True(fund != null && fundFieldsShown, "the fund's card did not show or save its code and portal");
			Assert.Equal("fss", fund.code);
			Assert.Equal("http://127.0.0.1:8091", fund.getExtProperty("FSSSite"));
		}

		/// <summary>
		/// A text document of the current organisation with its file in the file store
		/// </summary>
		private static CourierDocument newDocument(string filename, string state)
		{
			CourierEngine engine = CourierEngine.Instance;
			CourierDocument doc = new CourierDocument();
			doc.init("TEXT", "", "", filename, "Документ " + filename, engine.LocalOrganization.Id, engine.LocalOrganization.Id, state);
			doc.insert();
			engine.getFileStore().writeFile(doc.Id, filename, new byte[] { 1 });
			return doc;
		}

		/// <summary>
		/// The file names listed in the main window after the folder is chosen in its tree
		/// </summary>
		private static System.Collections.Generic.List<string> openFolder(CourierNETMainForm main, string folder)
		{
			if (!main.Visible)
				main.Show();
			if (folder != null)
				CourierGUI.Instance.selectGUIFolder(folder);
			Application.DoEvents();
			return System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(System.Linq.Enumerable.Cast<ListViewItem>(main.DocList.Items), i => i.Text));
		}

		/// <summary>
		/// Links of the program's pages (journal, diary) in the preview pane: a folder with the period of its filter, and a
		/// document's attachment viewed
		/// </summary>
		[Fact]
		public void PageLinksOpenTheFolderForThePeriodAndViewTheAttachment()
		{
			System.Collections.Generic.List<string> dayBefore = null, today = null;
			string viewed = null;
			runFromStart(main => {
				CourierDocument doc = newDocument("ОТПРАВЛЕН.txt", DocState.SENT);
				string att = "опись " + Guid.NewGuid().ToString("N") + ".txt";
				int attId = doc.attachFile(att, new byte[] { 7 }, "вложение", true);
				viewed = Path.Combine(MelveLin.engine.GenericArmEngine.TempPath, att);
				openFolder(main, "DRAFT");
				string day = DateTime.Today.ToString("dd.MM.yyyy"), before = DateTime.Today.AddDays(-1).ToString("dd.MM.yyyy");
				Assert.True(main.followPageLink("file:///bin/tmp/page.htm#cc_select_folder_SENT%20PERIOD%20" + before + "%20" + before + "%20INIT"));
				dayBefore = openFolder(main, null);
				Assert.Equal("SENT", main.FoldersTree.SelectedNode.Tag);
				main.followPageLink("file:///bin/tmp/page.htm#cc_select_folder_SENT PERIOD " + day + " " + day + " INIT");
				today = openFolder(main, null);
				Assert.True(main.followPageLink("file:///bin/tmp/page.htm#cc_view_attachment_" + attId + "_" + doc.Id));
				openFolder(main, null);
			}, (f, times) => f.DialogResult = DialogResult.OK);
			Assert.Empty(dayBefore);
			Assert.Equal(new[] { "ОТПРАВЛЕН.txt" }, today);
			Assert.True(File.Exists(viewed), viewed);
		}

		/// <summary>
		/// Документ → Удалить вложение on a draft with two attachments deletes the one the user chooses in the list of its attachments
		/// </summary>
		[Fact]
		public void DeleteAttachmentDeletesTheOneChosen()
		{
			CourierDocument doc = null;
			var offered = new System.Collections.Generic.List<string>();
			runFromStart(main => {
				doc = newDocument("ПИСЬМО.txt", DocState.DRAFT);
				doc.attachFile("опись.txt", new byte[] { 1 }, "вложение", true);
				doc.attachFile("справка.txt", new byte[] { 2 }, "вложение", true);
				openFolder(main, "DRAFT");
				main.DocList.Items[0].Selected = true;
				Application.DoEvents();
				main.runAction("DELETE_ATTACHMENT");
			}, (f, times) => {
				Courier.NET.GUI.SelectListItemForm choose = f as Courier.NET.GUI.SelectListItemForm;
				if (choose != null)
					foreach (ListViewItem i in choose.list.Items) {
						offered.Add(i.Text);
						i.Selected = i.Text == "справка.txt";
					}
				f.DialogResult = choose != null ? DialogResult.OK : DialogResult.Cancel;
			});
			Assert.Equal(new[] { "опись.txt", "справка.txt" }, offered);
			Assert.Equal(new[] { "опись.txt" }, System.Linq.Enumerable.Select(doc.getAttachments(), a => a.FileName));
		}

		/// <summary>
		/// Найти: the search panel opened from the toolbar, a part of a file name typed and Enter leave the documents whose file
		/// name has it; closing the panel lists them all again; Сервис → Найти finds the text typed without Enter;
		/// the panel takes one line above the list
		/// </summary>
		[Fact]
		public void SearchPanelFindsDocumentsByFileName()
		{
			System.Collections.Generic.List<string> found = null, all = null, byMenu = null;
			int searchHeight = 0;
			var messages = new System.Collections.Generic.List<string>();
			runFromStart(main => {
				newDocument("ОТЧЕТ.txt", DocState.DRAFT);
				newDocument("ПИСЬМО.txt", DocState.DRAFT);
				openFolder(main, "DRAFT");
				main.FindBtn.PerformClick();
				searchHeight = main.splitContainer2.Panel1.Height;
				main.SearchBox.Text = "ПИСЬ";
				typeof(Control).GetMethod("OnKeyDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
					.Invoke(main.SearchBox, new object[] { new KeyEventArgs(Keys.Enter) });
				found = openFolder(main, null);
				main.FindBtn.PerformClick();
				all = openFolder(main, null);
				// Сервис → Найти with the text typed and no Enter
				main.FindBtn.PerformClick();
				main.SearchBox.Text = "ОТЧ";
				main.runAction("FIND");
				byMenu = openFolder(main, null);
			}, (f, times) => {
				// warnings (the refusal of an action) - not the start page's errors of the test host
				if (f is MelveLin.GUI.CustomDialogBox)
					messages.Add(f.Controls.Find("MessageLabel", true)[0].Text);
				f.DialogResult = DialogResult.OK;
			});
			Assert.Empty(messages);
			Assert.Equal(new[] { "ПИСЬМО.txt" }, found);
			Assert.Equal(2, all.Count);
			Assert.Equal(new[] { "ОТЧЕТ.txt" }, byMenu);
			Assert.True(searchHeight < 60, "the search panel took " + searchHeight + " px of the list's place");
		}

		/// <summary>
		/// The list's heading (and so the current list's reports) tells the folder's count as counted after a document of the
		/// open folder is deleted
		/// </summary>
		[Fact]
		public void FolderHeadingFollowsTheCountAfterADocumentIsDeleted()
		{
			string after = null;
			runFromStart(main => {
				newDocument("ОТЧЕТ.txt", DocState.DRAFT);
				newDocument("ПИСЬМО.txt", DocState.DRAFT);
				openFolder(main, "DRAFT");
				main.DocList.Items[0].Selected = true;
				Application.DoEvents();
				main.runAction("DELETE");
				openFolder(main, null);
				after = main.getCurrentDocListDescription();
			}, (f, times) => f.DialogResult = DialogResult.OK);
			Assert.Equal("ПАПКА Черновики(1)", after);
		}

		/// <summary>
		/// A click on a column's heading sorts the document list up by that column, a second click down
		/// </summary>
		[Fact]
		public void ColumnHeadingClickSortsTheListUpThenDown()
		{
			System.Collections.Generic.List<string> up = null, down = null;
			runFromStart(main => {
				newDocument("b.txt", DocState.DRAFT);
				newDocument("c.txt", DocState.DRAFT);
				newDocument("a.txt", DocState.DRAFT);
				openFolder(main, "DRAFT");
				System.Reflection.MethodInfo click = typeof(ListView).GetMethod("OnColumnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
				click.Invoke(main.DocList, new object[] { new ColumnClickEventArgs(0) });
				up = openFolder(main, null);
				click.Invoke(main.DocList, new object[] { new ColumnClickEventArgs(0) });
				down = openFolder(main, null);
			}, (f, times) => f.DialogResult = DialogResult.OK);
			Assert.Equal(new[] { "a.txt", "b.txt", "c.txt" }, up);
			Assert.Equal(new[] { "c.txt", "b.txt", "a.txt" }, down);
		}

		/// <summary>
		/// Сервис → Сменить учетную запись to another own organisation: the window's title, the folder counts and the list are
		/// that organisation's, and again after switching back
		/// </summary>
		[Fact]
		public void SwitchingAccountShowsTheOtherOrganisationsTitleCountsAndList()
		{
			string title = null, draftNode = null;
			System.Collections.Generic.List<string> other = null, back = null;
			runFromStart(main => {
				newDocument("ПИСЬМО.txt", DocState.DRAFT);
				CourierAbonent vasilek = new CourierAbonent { Name = "ООО Василёк", code = "7702000004", type = "НП", local = true };
				vasilek.insert();
				new CourierUser { login = "admin", name = "admin", abnId = vasilek.Id }.insert();
				openFolder(main, "DRAFT");
				main.runAction("RELOGIN");
				title = main.Text;
				draftNode = Courier.NET.GUI.FoldersTreeView.findNodeByTag(main.FoldersTree.Nodes, "DRAFT", true).Text;
				other = openFolder(main, null);
				main.runAction("RELOGIN");
				back = openFolder(main, null);
			}, (f, times) => {
				// the organisation that is not the current one
				ListBox orgs = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.OfType<ListBox>(allControls(f)));
				if (f is ChooseOrgLoginForm)
					orgs.SelectedIndex = orgs.Items.IndexOf(System.Linq.Enumerable.First(System.Linq.Enumerable.Cast<string>(orgs.Items), o => !o.EndsWith(CourierEngine.Instance.LocalOrganization.Name)));
				f.DialogResult = DialogResult.OK;
			});
			Assert.Contains("ООО Василёк", title);
			Assert.Contains("(мои:0,все:1)", draftNode);
			Assert.Empty(other);
			Assert.Equal(new[] { "ПИСЬМО.txt" }, back);
		}

		/// <summary>
		/// Import of an FNS report with format errors asks whether to import it anyway, naming the file
		/// </summary>
		[Fact]
		public void ImportOfAFileWithErrorsNamesTheFile()
		{
			string asked = null, file = null;
			runFromStart(main => {
				CourierEngine.Instance.LocalOrganization.email = "7701000001@courier.local";
				new CourierAbonent { Name = "ИФНС 7701", code = "7701", type = "НО", email = "7701@courier.local" }.insert();
				file = Path.Combine(tempDir, "NO_NDS_7701_7701_7701000001770101001_20260102_2.xml");
				File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"windows-1251\"?>\r\n<Файл ИдФайл=\"NO_NDS_7701_7701_7701000001770101001_20260102_2\" ВерсФорм=\"5.08\"><Документ КНД=\"1151001\"/></Файл>",
					System.Text.Encoding.GetEncoding(1251));
				Assert.False(CourierEngine.Instance.PluginsManager.getImportDocPlugin("NALOGXML534").import(file));
			}, (f, times) => {
				Control text = System.Linq.Enumerable.FirstOrDefault(allControls(f), c => c.Name == "MessageLabel");
				asked = asked ?? (text == null ? f.Text : text.Text);
				f.DialogResult = DialogResult.Cancel;
			});
			Assert.StartsWith("Файл NO_NDS_7701_7701_7701000001770101001_20260102_2.xml содержит ошибки", asked);
		}

		/// <summary>
		/// Справочники → Участники сделок (счета-фактуры): an entry added in the reference window is refused by the reference
		/// plug-in's check (customCheckEntry) until it is right, then saved with its columns, and a change to it is saved
		/// </summary>
		[Fact]
		public void ReferenceEntryIsAddedAndChangedAfterThePluginsCheck()
		{
			var refused = new System.Collections.Generic.List<string>();
			runFromStart(main => main.runAction("REFERENCE_UCHSDELSF UCHSDELSF"), (f, times) => {
				Func<string, Control> field = name => System.Linq.Enumerable.First(allControls(f), c => c.Name == name || c.Text == name);
				if (f is ReferenceForm && times == 1)
					f.BeginInvoke((MethodInvoker)((Button)field("Добавить...")).PerformClick);
				else if (f is ReferenceForm && times == 2) {
					((ListView)System.Linq.Enumerable.First(allControls(f), c => c is ListView)).Items[0].Selected = true;
					f.BeginInvoke((MethodInvoker)((Button)field("Изменить...")).PerformClick);
				} else if (f.GetType() == typeof(Form) && f.Text.StartsWith("Новая запись")) {
					field("ИНН").Text = "7701000001";
					field("Наим. орг").Text = "ООО Ромашка";
					field("КПП").Text = times == 1 ? "" : "770101001";
					f.BeginInvoke((MethodInvoker)f.AcceptButton.PerformClick);
				} else if (f.GetType() == typeof(Form)) {
					field("КПП").Text = "770101002";
					f.BeginInvoke((MethodInvoker)f.AcceptButton.PerformClick);
				} else {
					refused.Add(String.Join(" ", System.Linq.Enumerable.Select(f.GetType().GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance), fi => fi.GetValue(f) as string)));
					f.DialogResult = DialogResult.OK;
				}
			});
			Assert.Contains("КПП обязателен", Assert.Single(refused));
			CourierRefEntry e = Assert.Single(CourierEngine.Instance.Reference.getAllEntries("UCHSDELSF"));
			Assert.Equal("7701000001", e.Key);
			Assert.Equal("770101002", e.getColumnValue("КПП"));
			Assert.Equal("ООО Ромашка", e.getColumnValue("Наим. орг"));
		}

		private static System.Collections.Generic.IEnumerable<Control> allControls(Control c)
		{
			foreach (Control child in c.Controls) {
				yield return child;
				foreach (Control d in allControls(child))
					yield return d;
			}
		}
	}
}
