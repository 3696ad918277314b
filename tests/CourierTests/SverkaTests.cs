using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Courier.NET;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using MelveLin.DB;
using MelveLin.GUI;
using Xunit;

namespace CourierTests
{
	/// <summary>
	/// Сверка from the program's start: the engine and plug-ins as Main starts them, a new
	/// database, the taxpayer and its Сверка account; the jobs run through the action tags of
	/// config/actions.xml and the document plug-ins' performAction. Modal windows are answered by Dialogs.
	/// </summary>
	public class SverkaTests : IDisposable
	{
		static readonly string[] A = { "7701000001", "770101001" };
		static readonly string[] B = { "7702000002", "770201001" };
		static readonly string[] C = { "7703000003", "770301001" };
		private readonly string dir;
		private readonly CourierEngine engine;
		private CourierNETMainForm mainForm;

		public SverkaTests()
		{
			dir = Path.Combine(Path.GetTempPath(), "sverka_" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			CourierDBAdapter adapter = CourierDBConnFactory.getDBAdapter("SQLCE", "Data Source=" + Path.Combine(dir, "courier6.sdf"), "", "");
			engine = Program.createEngine(programDir());
			// incoming documents skipped by an earlier exchange were of another database
			Courier.NET.standard_actions.StandardExchangeAction.incomingDocsToSkip.Clear();
			Program.openDatabase(engine, adapter);
			AGenericDBRecord.Adapter = adapter;
			engine.Filestore = new CourierFilestore(Path.Combine(dir, "filestore"));
			Program.startEngine(engine);
		}

		public void Dispose()
		{
			if (portal != null && !portal.HasExited)
				portal.Kill();
			if (mainForm != null)
				mainForm.Dispose();
			try { Directory.Delete(dir, true); } catch (IOException) { }
		}

		static string programDir()
		{
			for (string d = AppDomain.CurrentDomain.BaseDirectory; d != null; d = Path.GetDirectoryName(d.TrimEnd(Path.DirectorySeparatorChar)))
				if (Directory.Exists(Path.Combine(d, "bin", "config")) && Directory.Exists(Path.Combine(d, "bin", "Plugins")))
					return Path.Combine(d, "bin");
			throw new DirectoryNotFoundException("bin/ with config/ and Plugins/");
		}

		/// <summary>
		/// Answers each modal window as it is shown: answer gets the form and all its texts and returns the
		/// result to close it with (DialogResult.None leaves it open); Seen keeps the texts of every window.
		/// </summary>
		sealed class Dialogs : IDisposable
		{
			public readonly List<string> Seen = new List<string>();
			/// <summary>Texts of the error windows (ErrorBox) shown</summary>
			public readonly List<string> Errors = new List<string>();
			private readonly Dictionary<Form, DialogResult> answered = new Dictionary<Form, DialogResult>();
			private readonly Timer timer = new Timer() { Interval = 50 };

			public Dialogs(Func<Form, string, DialogResult> answer)
			{
				timer.Tick += (s, e) =>
				{
					foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
						if (f.Modal && f.Visible && answered.ContainsKey(f)) {
							if (answered[f] != DialogResult.None)
								f.DialogResult = answered[f]; // one answered before its modal loop ran is still open: answered again
						}
						else if (f.Modal && f.Visible)
						{
							// the texts of its controls and of its own string fields (a message box keeps its message in one)
							string text = texts(f) + "\n" + String.Join("\n", f.GetType().GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
								.Where(fi => fi.FieldType == typeof(string)).Select(fi => fi.GetValue(f) as string));
							Seen.Add(text);
							if (f.GetType().Name == "ErrorBox")
								Errors.Add(text);
							DialogResult r = answered[f] = answer(f, text);
							if (r != DialogResult.None)
								f.DialogResult = r;
						}
				};
				timer.Start();
			}

			static string texts(Control c)
			{
				return c.Text + "\n" + String.Join("\n", c.Controls.Cast<Control>().Select(texts));
			}

			public void Dispose()
			{
				timer.Dispose();
			}
		}

		/// <summary>
		/// The taxpayer (НП) saved through its card, its admin user, and the Сверка account made by the
		/// card's button (action SVERKA_CREATE_ACCOUNT); the account becomes the organisation the jobs run as.
		/// </summary>
		private CourierAbonent sverkaAccount(string name, string[] innKpp)
		{
			CourierUser user = new CourierUser() { login = "admin" + innKpp[0], name = "Администратор" };
			engine.setUserWithoutRelogin(user);
			CourierAbonent np = new CourierAbonent() { type = "НП", local = true };
			using (TaxpayerEditForm card = new TaxpayerEditForm())
			{
				card.init(engine);
				card.nameTextBox.Text = name;
				card.codeTextBox.Text = innKpp[0];
				card.TaxCodeBox.Text = innKpp[0].Substring(0, 4);
				card.KPPEditBox.Text = innKpp[1];
				card.saveAbonent();
			}
			np = AGenericDBRecord.get<CourierAbonent>("ABN_TYPE='НП' AND ABN_CODE=@param1", innKpp[0]);
			user.abnId = np.Id;
			user.insert();
			engine.setLocalOrganization(np);
			using (new Dialogs((f, text) =>
			{
				if (f is TaxpayerEditForm)
				{
					f.Controls.Find("CreateSverkaAccBtn", true)[0].BeginInvoke(new MethodInvoker(() =>
					{
						((Button)f.Controls.Find("CreateSverkaAccBtn", true)[0]).PerformClick();
						f.DialogResult = DialogResult.Cancel;
					}));
					return DialogResult.None;
				}
				return DialogResult.OK;
			}))
			using (TaxpayerEditForm card = new TaxpayerEditForm())
			{
				card.init(engine);
				card.edit(np);
			}
			CourierAbonent account = AGenericDBRecord.get<CourierAbonent>("ABN_TYPE='СверкаКлиент' AND ABN_CODE=@param1", innKpp[0]);
			// the account chosen at login, as the login window does
			string login = user.login;
			Assert.True(engine.switchUserAccount(ref login, account.Id));
			mainForm = new CourierNETMainForm(engine, engine.getGUI());
			engine.getGUI().setMainForm(mainForm);
			engine.getGUI().initMainForm(Program.ConfigDir);
			return account;
		}

		private static string party(string[] innKpp)
		{
			return "<СведЮЛ ИННЮЛ=\"" + innKpp[0] + "\" КПП=\"" + innKpp[1] + "\"/>";
		}

		/// <summary>Line: invoice number, date, counterparty, VAT, sum with VAT</summary>
		private static object[] line(string num, string date, string[] ctr, decimal nds, decimal sum)
		{
			return new object[] { num, date, ctr, nds, sum };
		}

		/// <summary>
		/// A purchase (NO_NDS.8) or sales (NO_NDS.9) book of format 5.08 in its own folder, as the import reads it
		/// </summary>
		private string writeBook(string name, bool purchase, params object[][] lines)
		{
			var c = System.Globalization.CultureInfo.InvariantCulture;
			StringBuilder sb = new StringBuilder("<?xml version=\"1.0\" encoding=\"windows-1251\"?>\r\n<Файл ИдФайл=\"" + Path.GetFileNameWithoutExtension(name) + "\" ВерсПрог=\"Тест\" ВерсФорм=\"5.08\">\r\n");
			sb.Append(purchase ? "<Документ Индекс=\"0000080\" НомКорр=\"0\">\r\n<КнигаПокуп>\r\n" : "<Документ Индекс=\"0000090\" НомКорр=\"0\">\r\n<КнигаПрод>\r\n");
			int n = 0;
			foreach (object[] l in lines)
			{
				decimal nds = (decimal)l[3], sum = (decimal)l[4];
				if (purchase)
					sb.AppendFormat(c, "<КнПокСтр НомерПор=\"{0}\" НомСчФПрод=\"{1}\" ДатаСчФПрод=\"{2}\" СтоимПокупВ=\"{3:0.00}\" СумНДСВыч=\"{4:0.00}\"><КодВидОпер>01</КодВидОпер><СвПрод>{5}</СвПрод></КнПокСтр>\r\n",
						++n, l[0], l[1], sum, nds, party((string[])l[2]));
				else
					sb.AppendFormat(c, "<КнПродСтр НомерПор=\"{0}\" НомСчФПрод=\"{1}\" ДатаСчФПрод=\"{2}\" СтоимПродСФ=\"{3:0.00}\" СтоимПродСФ20=\"{4:0.00}\" СумНДССФ20=\"{5:0.00}\"><КодВидОпер>01</КодВидОпер><СвПокуп>{6}</СвПокуп></КнПродСтр>\r\n",
						++n, l[0], l[1], sum, sum - nds, nds, party((string[])l[2]));
			}
			sb.Append(purchase ? "</КнигаПокуп>\r\n" : "</КнигаПрод>\r\n").Append("</Документ>\r\n</Файл>\r\n");
			string folder = Path.Combine(dir, Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			string path = Path.Combine(folder, name);
			File.WriteAllBytes(path, Encoding.GetEncoding(1251).GetBytes(sb.ToString()));
			return path;
		}

		/// <summary>
		/// The book imported by the Import menu's action (IMPORT Сверка КнигаПокупок/КнигаПродаж) from the
		/// book's folder; the import window is confirmed, the other windows answered OK.
		/// </summary>
		private CourierDocument importBook(string path, Dialogs dialogs = null)
		{
			string code = Path.GetFileName(path).StartsWith("NO_NDS.8") ? "КнигаПокупок" : "КнигаПродаж";
			using (dialogs ?? new Dialogs((f, text) => DialogResult.OK))
				mainForm.runAction("IMPORT Сверка " + code + " * " + Path.GetDirectoryName(path) + " " + Path.GetFileName(path));
			return AGenericDBRecord.get<CourierDocument>("DOC_FILENAME=@param1 AND DOC_STATE='STORED'", Path.GetFileName(path));
		}

		private string purchaseBookOfB()
		{
			return writeBook("NO_NDS.8_7702_7702_7702000002770201001_20240720_1.xml", true,
				line("101", "10.04.2024", A, 200m, 1200m), line("102", "15.05.2024", A, 100m, 600m));
		}

		private string salesBookOfA()
		{
			return writeBook("NO_NDS.9_7701_7701_7701000001770101001_20240720_1.xml", false,
				line("101", "10.04.2024", B, 200m, 1200m), line("102", "15.05.2024", B, 100m, 650m));
		}

		private System.Diagnostics.Process portal;
		private string portalData;

		/// <summary>
		/// The portal stand-in (stubs/PortalServer) on a free port with its own data folder; the program's
		/// settings point [SverkaParams] at it. Parties: INN/KPP and name, registered as Сверка participants.
		/// </summary>
		private void startPortal(params string[][] parties)
		{
			var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			l.Start();
			int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			portalData = Path.Combine(dir, "portal");
			Directory.CreateDirectory(portalData);
			File.WriteAllText(Path.Combine(portalData, "contragents.xml"), "<Абоненты>" + String.Concat(parties.Select(p =>
				"<Абонент Тип=\"УчастникСверки\" ИНН=\"" + p[0] + "\" КПП=\"" + p[1] + "\" Наим=\"" + p[2] + "\" Идентификатор=\"SV" + p[0] + "000000000\"/>")) + "</Абоненты>", Encoding.UTF8);
			File.WriteAllText(Path.Combine(portalData, "users.txt"), "");
			string repo = Path.GetDirectoryName(programDir());
			portal = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mono", "\"" + Path.Combine(repo, "stubs", "bin", "PortalServer.exe") + "\" --port " + port + " --data \"" + portalData + "\"") { UseShellExecute = false });
			for (int i = 0; i < 100; i++)
				try { new System.Net.Sockets.TcpClient("127.0.0.1", port).Close(); break; } catch (System.Net.Sockets.SocketException) { System.Threading.Thread.Sleep(100); }
			string settings = Path.Combine(dir, "settings.xml");
			File.WriteAllText(settings, File.ReadAllText(Path.Combine(Program.ConfigDir, "settings.xml")).Replace("127.0.0.1:8090", "127.0.0.1:" + port));
			engine.loadSettings(settings);
		}

		/// <summary>
		/// The portal account of a Сверка account (its identifier at [SverkaParams] PostServerDomain, its password)
		/// </summary>
		private void portalUser(CourierAbonent account)
		{
			File.AppendAllText(Path.Combine(portalData, "users.txt"), account.subjectIdentifier + "@localhost " + account.getExtProperty("Пароль") + "\n");
		}

		/// <summary>
		/// Invitations for the counterparties of a book made by the Create menu's action CREATE_INVITATIONS:
		/// the book and its quarter are taken as offered, every counterparty of the book is ticked.
		/// </summary>
		private List<CourierDocument> makeInvitations()
		{
			Dialogs dialogs;
			using (dialogs = new Dialogs((f, text) =>
			{
				if (f.GetType().Name == "GenerateSverkaInvitationForm")
					foreach (ListViewItem it in ((SelectListItemForm)f).list.Items)
						it.Checked = true;
				return DialogResult.OK;
			}))
				mainForm.runAction("CREATE_INVITATIONS");
			Assert.Empty(dialogs.Errors);
			return AGenericDBRecord.getAll<CourierDocument>("DOC_SENDER_ABN_ID=@param1 AND DOC_TYPE_ID IN (SELECT DT_ID FROM DOC_TYPES WHERE DT_TYPE='Сверка' AND DT_CODE='Приглашение')", "DOC_ID", engine.LocalOrganization.Id);
		}

		// The Сверка account is made from the taxpayer card; the taxpayer's user moves to it.
		[Fact]
		public void SverkaAccountIsCreatedFromTaxpayerCard()
		{
			CourierAbonent account = sverkaAccount("ООО Покупатель", B);
			Assert.NotNull(account);
			Assert.Equal("SV7702000002000000000", account.subjectIdentifier);
			Assert.Equal("ООО Покупатель", account.Name);
			Assert.Equal(8, account.getExtProperty("Пароль").Length);
			Assert.Contains(CourierAbonent.getLocalAbonents(), a => a.Id == account.Id);
			Assert.NotNull(AGenericDBRecord.get<CourierUser>("USER_ABN_ID=@param1 AND USER_LOGIN=@param2", account.Id, "admin" + B[0]));
			// without a parameter the action makes the account of the chosen document's sender
			CourierAbonent seller = new CourierAbonent { Name = "ООО Поставщик", code = C[0], type = "НП" };
			seller.insert();
			CourierDocument doc = new CourierDocument() { isIncoming = true };
			doc.init("Сверка", "Приглашение", "1.00", "inv.xml", "", seller.Id, account.Id, "PROCESSED");
			doc.insert();
			((CourierGUI)engine.getGUI()).openFolderNode(new TreeNode("INCOMING") { Tag = "INCOMING" });
			Assert.NotEqual(IntPtr.Zero, mainForm.getDocList().Handle); // the list's window, which keeps a selection (as when shown)
			mainForm.getDocList().Items.Cast<ListViewItem>().Single(it => doc.Id.Equals(it.Tag)).Selected = true;
			Dialogs dialogs;
			using (dialogs = new Dialogs((f, text) => DialogResult.Cancel))
				mainForm.runAction("SVERKA_CREATE_ACCOUNT");
			Assert.Empty(dialogs.Errors);
			Assert.NotNull(AGenericDBRecord.get<CourierAbonent>("ABN_TYPE='СверкаКлиент' AND ABN_CODE=@param1", C[0]));
		}
		// The Сверка account's card (opened as from Абоненты) shows the generated password and saves the
		// one typed to the property the exchange logs in with.
		[Fact]
		public void SverkaAccountCardSavesTypedPassword()
		{
			CourierAbonent account = sverkaAccount("ООО Покупатель", B);
			string generated = account.getExtProperty("Пароль"), shown = null;
			using (new Dialogs((f, text) =>
			{
				f.BeginInvoke(new MethodInvoker(() =>
				{
					TextBox pwd = Courier.NET.VisualComponents.VisualComponentUtils.getAllDatafieldControls(f).OfType<Courier.NET.VisualComponents.CourierTextBox>().FirstOrDefault(t => t.XmlTagName == "Пароль");
					shown = pwd?.Text;
					if (pwd != null) pwd.Text = "Portal-42";
					((EditAbonentForm)f).okButton.PerformClick();
				}));
				return DialogResult.None;
			}))
				Assert.True(EditAbonentForm.editAbonent(engine, account));
			Assert.Equal(generated, shown);
			Assert.Equal("Portal-42", AGenericDBRecord.get<CourierAbonent>("ABN_ID=@param1", account.Id).getExtProperty("Пароль"));
		}

		// A purchase book and a sales book are imported from files; each is stored with its totals.
		[Fact]
		public void PurchaseAndSalesBooksAreImported()
		{
			sverkaAccount("ООО Покупатель", B);
			CourierDocument purchases = importBook(purchaseBookOfB());
			CourierDocument sales = importBook(salesBookOfA());
			Assert.Equal("КнигаПокупок", purchases.Code);
			Assert.Equal("КнигаПродаж", sales.Code);
			// a book is addressed to the organisation itself (the import plug-in's recipient condition)
			Assert.Equal(engine.LocalOrganization.Id, purchases.receiverAbnId);
			Assert.Equal("2", purchases.getXmlDocHeader(purchases.getDocumentXmlNode(), "ВсегоСделок"));
			Assert.Equal("1800.00", purchases.getXmlDocHeader(purchases.getDocumentXmlNode(), "ВсегоСумма"));
			Assert.Equal("300.00", sales.getXmlDocHeader(sales.getDocumentXmlNode(), "ВсегоНДС"));
			Assert.Equal("2-2024", purchases.getXmlDocHeader(purchases.getDocumentXmlNode(), "Квартал"));
		}

		// A book whose line is broken is refused with the parser's message (its line), nothing is stored.
		[Fact]
		public void BookWithBrokenLineIsRefusedWithItsMessage()
		{
			sverkaAccount("ООО Покупатель", B);
			string good = purchaseBookOfB();
			string broken = Path.Combine(Path.GetDirectoryName(good), "NO_NDS.8_7702_7702_7702000002770201001_20240721_2.xml");
			Encoding enc = Encoding.GetEncoding(1251);
			File.WriteAllBytes(broken, enc.GetBytes(enc.GetString(File.ReadAllBytes(good)).Replace("НомСчФПрод=\"102\"", "НомСчФПрод=102\"")));
			File.Delete(good);
			Dialogs dialogs = new Dialogs((f, text) => DialogResult.OK);
			Assert.Null(importBook(broken, dialogs));
			Assert.Contains(dialogs.Seen, text => text.Contains("Ошибка выполнения действия IMPORT") && text.Contains("Line 6"));
			Assert.Null(AGenericDBRecord.get<CourierDocument>("DOC_FILENAME=@param1", Path.GetFileName(broken)));
		}
		// A book another program holds open for reading is imported all the same; the import only reads it.
		[Fact]
		public void BookHeldOpenByAnotherProgramIsImported()
		{
			sverkaAccount("ООО Покупатель", B);
			string path = purchaseBookOfB();
			CourierDocument book;
			using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
				book = importBook(path);
			Assert.NotNull(book);
			Assert.Equal("1800.00", book.getXmlDocHeader(book.getDocumentXmlNode(), "ВсегоСумма"));
		}
			// Invitations are made for the counterparties of an imported book, each with its extract.
		[Fact]
		public void InvitationsAreMadeForCounterpartiesOfBook()
		{
			startPortal(new[] { A[0], A[1], "ООО Продавец" }, new[] { C[0], C[1], "ООО Поставщик" });
			sverkaAccount("ООО Покупатель", B);
			importBook(writeBook("NO_NDS.8_7702_7702_7702000002770201001_20240720_1.xml", true,
				line("101", "10.04.2024", A, 200m, 1200m), line("102", "15.05.2024", A, 100m, 600m), line("7", "20.05.2024", C, 50m, 300m)));
			List<CourierDocument> invs = makeInvitations();
			Assert.Equal(2, invs.Count);
			Assert.Equal(new[] { A[0], C[0] }, invs.Select(i => i.recipient.code).OrderBy(s => s).ToArray());
			Assert.All(invs, i => Assert.Single(i.getAttachments("Выписка")));
		}
		// A new import of the purchase book compared with the earlier one (SVERKA_COMPARE_BOOKS, thorough
		// comparison) and the book's report (SVERKA_BOOK_REPORT): both shown, then kept as the book's protocols.
		[Fact]
		public void BooksAreComparedAndReportShown()
		{
			sverkaAccount("ООО Покупатель", B);
			CourierDocument first = importBook(writeBook("NO_NDS.8_7702_7702_7702000002770201001_20240720_1.xml", true,
				line("101", "10.04.2024", A, 200m, 1200m), line("7", "20.05.2024", C, 50m, 300m)));
			CourierDocument second = importBook(writeBook("NO_NDS.8_7702_7702_7702000002770201001_20240725_2.xml", true,
				line("101", "10.04.2024", A, 210m, 1200m)));
			Dialogs dialogs;
			using (dialogs = new Dialogs((f, text) => text.Contains("быстрое сравнение") ? DialogResult.No : DialogResult.OK))
			{
				Assert.True(second.getDocPlugin().performAction("SVERKA_COMPARE_BOOKS", ""));
				Assert.True(second.getDocPlugin().performAction("SVERKA_BOOK_REPORT", ""));
			}
			// the view of both (xml/9000012_1.00.xsl, 9000013_1.00.xsl beside the program) is looked up from the test host's folder here
			List<CourierDocument> protocols = AGenericDBRecord.getAll<CourierDocument>("DOC_REL_DOC_ID=@param1", "DOC_ID", second.Id);
			Assert.Equal(2, protocols.Count);
			string cmp = Encoding.GetEncoding(1251).GetString(protocols[0].getFile());
			Assert.Contains("Контрагент 7701000001 770101001: расхождение НДС 210.00 против 200.00", cmp);
			Assert.Contains("Контрагент 7703000003 770301001 отсутствует", cmp);
			Assert.Contains("ОтчетПоКниге", Encoding.GetEncoding(1251).GetString(protocols[1].getFile()));
		}
		// The Документ menu on a book with two counterparties: compared with the invitations' extracts
		// (SVERKA_COMPARE_BOOK_WITH_EXTRACTS, the invitations ticked in their list and OK pressed), its report for
		// the invitations' period sorted by the counterparty's INN (SVERKA_BOOK_REPORT, the default sort), and the book found from an
		// invitation (SVERKA_FIND_BOOK) in its own folder.
		[Fact]
		public void BookIsComparedWithExtractsReportedAndFound()
		{
			startPortal(new[] { A[0], A[1], "ООО Продавец" }, new[] { C[0], C[1], "ООО Поставщик" });
			sverkaAccount("ООО Покупатель", B);
			CourierDocument book = importBook(writeBook("NO_NDS.8_7702_7702_7702000002770201001_20240720_1.xml", true,
				line("101", "10.04.2024", A, 200m, 1200m), line("7", "20.05.2024", C, 50m, 300m)));
			List<CourierDocument> invs = makeInvitations();
			string[] row = null;
			Dialogs dialogs;
			using (dialogs = new Dialogs((f, text) =>
			{
				if (f is CourierPluginSverka.KnigaReportParamsForm)
					((CourierPluginSverka.KnigaReportParamsForm)f).periodComboBox.SelectedIndex = 1;
				if (!(f is CourierPluginSverka.SelectInvitationForm))
					return DialogResult.OK;
				SelectListItemForm form = (SelectListItemForm)f;
				form.BeginInvoke(new MethodInvoker(() =>
				{
					row = form.list.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(c => c.Text).ToArray();
					foreach (ListViewItem it in form.list.Items)
						it.Checked = true;
					form.okButton.PerformClick();
					if (form.DialogResult != DialogResult.OK)
						form.DialogResult = DialogResult.Cancel;
				}));
				return DialogResult.None;
			}))
			{
				Assert.True(book.getDocPlugin().performAction("SVERKA_COMPARE_BOOK_WITH_EXTRACTS", ""));
				Assert.True(book.getDocPlugin().performAction("SVERKA_BOOK_REPORT", ""));
				Assert.True(invs[1].getDocPlugin().performAction("SVERKA_FIND_BOOK", ""));
			}
			// an invitation from the period's start has no Начало: its end stays under Конец
			Assert.Equal(new[] { "", "30.06.2024" }, row.Skip(5).Take(2));
			List<CourierDocument> protocols = AGenericDBRecord.getAll<CourierDocument>("DOC_REL_DOC_ID=@param1", "DOC_ID", book.Id);
			Assert.Equal(2, protocols.Count);
			string cmp = Encoding.GetEncoding(1251).GetString(protocols[0].getFile());
			Assert.All(invs, i => Assert.Contains(i.getAttachments("Выписка")[0].FileName, cmp));
			// each invitation of the period keeps its own file name in the protocol
			Assert.All(invs, i => Assert.Contains("ИмяФайла=\"" + i.filename + "\"", cmp));
			string report = Encoding.GetEncoding(1251).GetString(protocols[1].getFile());
			Assert.InRange(report.IndexOf("ИНН=\"" + A[0]), 0, report.IndexOf("ИНН=\"" + C[0]));
			Assert.Equal("STORED_POKUP", engine.getGUI().MainFoldersTree.FoldersTree.SelectedNode.Tag);
			Assert.Contains(book.Id, mainForm.getDocList().Items.Cast<ListViewItem>().Select(it => it.Tag));
		}
		// Invitations to two counterparties signed, prepared (CRYPT) and sent by the Сверка exchange
		// (EXCHANGE_SVERKA_HTTP) through the portal stand-in; each counterparty takes its one in (a notice of
		// receipt goes back), one accepts it (SVERKA_ACCEPT_INVITATION), the other declines it
		// (SVERKA_DECLINE_INVITATION); the inviting party takes in the agreement and the refusal.
		[Fact]
		public void InvitationsAreSentAcceptedAndDeclined()
		{
			startPortal(new[] { A[0], A[1], "ООО Продавец" }, new[] { B[0], B[1], "ООО Покупатель" }, new[] { C[0], C[1], "ООО Поставщик" });
			var parties = new Dictionary<string, CourierAbonent>();
			var certs = new Dictionary<string, System.Security.Cryptography.X509Certificates.X509Certificate2>();
			foreach (string[] p in new[] { A, C, B })
			{
				parties[p[0]] = sverkaAccount("ООО " + p[0], p);
				certs[p[0]] = myCert("ООО " + p[0]);
				portalUser(parties[p[0]]);
			}
			new CourierAbonent { Name = "Сервер Сверки", code = "SVSERVER", subjectIdentifier = "SVSERVER", type = "СверкаСервер" }.insert();
			importBook(writeBook("NO_NDS.8_7702_7702_7702000002770201001_20240720_1.xml", true,
				line("101", "10.04.2024", A, 200m, 1200m), line("7", "20.05.2024", C, 50m, 300m)));
			List<CourierDocument> invs = makeInvitations();
			Assert.Equal(2, invs.Count);
			Dialogs dialogs;
			using (dialogs = new Dialogs((f, text) =>
			{
				if (f.Controls.OfType<TextBox>().Any(tb => tb.Multiline && tb.Text == ""))
					f.Controls.OfType<TextBox>().First(tb => tb.Multiline).Text = "Сделок с Вами в этом квартале нет";
				return DialogResult.OK;
			}))
			{
				foreach (CourierDocument inv in invs)
				{
					cardCert(inv.recipient, certs[inv.recipient.code]);
					Assert.True(inv.getDocPlugin().performAction("SIGN", ""));
					Assert.True(inv.getDocPlugin().performAction("CRYPT", ""));
				}
				mainForm.runAction("EXCHANGE_SVERKA_HTTP");
				foreach (CourierDocument inv in invs)
				{
					inv.getById(inv.Id);
					Assert.Equal("SENT", inv.state);
				}
				// A accepts, C declines; their answers go back with the same exchange
				foreach (string[] p in new[] { A, C })
				{
					string login = "admin" + p[0];
					Assert.True(engine.switchUserAccount(ref login, parties[p[0]].Id));
					mainForm.runAction("EXCHANGE_SVERKA_HTTP");
					CourierDocument received = AGenericDBRecord.get<CourierDocument>("DOC_RECIPIENT_ABN_ID=@param1 AND DOC_INCOMING=1", parties[p[0]].Id);
					Assert.Equal("PROCESSED", received.state);
					// the inviting party's card with its encryption certificate, for the answer
					cardCert(AGenericDBRecord.get<CourierAbonent>("ABN_ID=@param1", received.senderAbnId), certs[B[0]]);
					Assert.True(received.getDocPlugin().performAction(p == A ? "SVERKA_ACCEPT_INVITATION" : "SVERKA_DECLINE_INVITATION", ""));
					CourierDocument answer = AGenericDBRecord.get<CourierDocument>("DOC_SENDER_ABN_ID=@param1 AND DOC_STATE='CHECKED'", parties[p[0]].Id);
					Assert.True(answer.getDocPlugin().performAction("SIGN", ""));
					Assert.True(answer.getDocPlugin().performAction("CRYPT", ""));
					mainForm.runAction("EXCHANGE_SVERKA_HTTP");
				}
				string loginB = "admin" + B[0];
				Assert.True(engine.switchUserAccount(ref loginB, parties[B[0]].Id));
				mainForm.runAction("EXCHANGE_SVERKA_HTTP");
			}
			Assert.Empty(dialogs.Errors);
			List<CourierDocument> answers = AGenericDBRecord.getAll<CourierDocument>("DOC_RECIPIENT_ABN_ID=@param1 AND DOC_INCOMING=1", "DOC_ID", parties[B[0]].Id);
			Assert.Contains(answers, d => d.Code == "Согласие" && d.state == "PROCESSED");
			Assert.Contains(answers, d => d.Code == "Отказ" && d.state == "PROCESSED");
			// the invitations show the answers
			Assert.Equal(new[] { "ACCEPTED", "REJECTED" }, invs.Select(i => AGenericDBRecord.get<CourierDocument>("DOC_ID=@param1", i.Id).extState).ToArray());
			// and so does the Сверка account's document list (config/doclist.xml: the extended state's words)
			((CourierGUI)engine.getGUI()).openFolderNode(new TreeNode("SENT") { Tag = "SENT" });
			Assert.Contains(mainForm.getDocList().Items.Cast<ListViewItem>(), it => it.SubItems[3].Text == "ПРИГЛАШЕНИЕ ОТВЕРГНУТО");
		}

		// An invitation the counterparty cannot decrypt (encrypted for a certificate it does not hold) is
		// taken in with an error, and the error notice goes back to the inviting party.
		[Fact]
		public void UndecryptableInvitationIsAnsweredWithErrorNotice()
		{
			startPortal(new[] { A[0], A[1], "ООО Продавец" }, new[] { B[0], B[1], "ООО Покупатель" });
			CourierAbonent seller = sverkaAccount("ООО Продавец", A);
			myCert("ООО Продавец");
			portalUser(seller);
			CourierAbonent buyer = sverkaAccount("ООО Покупатель", B);
			myCert("ООО Покупатель");
			portalUser(buyer);
			new CourierAbonent { Name = "Сервер Сверки", code = "SVSERVER", subjectIdentifier = "SVSERVER", type = "СверкаСервер" }.insert();
			importBook(purchaseBookOfB());
			CourierDocument inv = makeInvitations().Single();
			using (new Dialogs((f, text) => DialogResult.OK))
			{
				cardCert(inv.recipient, TransportTests.makeGostCert("Чужой " + Guid.NewGuid().ToString("N")));
				Assert.True(inv.getDocPlugin().performAction("SIGN", ""));
				Assert.True(inv.getDocPlugin().performAction("CRYPT", ""));
				mainForm.runAction("EXCHANGE_SVERKA_HTTP");
				string login = "admin" + A[0];
				Assert.True(engine.switchUserAccount(ref login, seller.Id));
				mainForm.runAction("EXCHANGE_SVERKA_HTTP");
			}
			CourierDocument received = AGenericDBRecord.get<CourierDocument>("DOC_RECIPIENT_ABN_ID=@param1 AND DOC_INCOMING=1", seller.Id);
			Assert.Equal("PROCESSING_ERROR", received.state);
			CourierDocument notice = AGenericDBRecord.get<CourierDocument>("DOC_SENDER_ABN_ID=@param1 AND DOC_FILENAME='TR_SOSH.xml'", seller.Id);
			Assert.NotNull(notice);
			Assert.Equal("SENT", notice.state);
			Assert.Equal(received.senderAbnId, notice.receiverAbnId);
		}

		/// <summary>
		/// A counterparty's encryption certificate on its card (a user of the counterparty's abonent), as a user adds it
		/// </summary>
		private void cardCert(CourierAbonent counterparty, System.Security.Cryptography.X509Certificates.X509Certificate2 cert)
		{
			CourierUser u = new CourierUser { login = "ctr" + counterparty.Id, name = counterparty.Name, abnId = counterparty.Id };
			u.insert();
			new CourierCert { UserId = u.Id, Thumbprint = cert.Thumbprint, OwnerFIO = counterparty.Name, SignRights = 1, IsForEncryption = true,
				StartDate = cert.NotBefore, EndDate = cert.NotAfter, CertFile = cert.RawData }.insert();
		}

		private System.Security.Cryptography.X509Certificates.X509Certificate2 myCert(string name)
		{
			System.Security.Cryptography.X509Certificates.X509Certificate2 mine = TransportTests.makeGostCert(name + " " + Guid.NewGuid().ToString("N"));
			using (var store = new System.Security.Cryptography.X509Certificates.X509Store(System.Security.Cryptography.X509Certificates.StoreName.My, System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser))
			{
				store.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadWrite);
				store.Add(mine);
			}
			new CourierCert { UserId = engine.User.Id, Thumbprint = mine.Thumbprint, OwnerFIO = name, SignRights = 1, IsForEncryption = true,
				StartDate = mine.NotBefore, EndDate = mine.NotAfter, CertFile = mine.RawData }.insert();
			return mine;
		}

		// The extracts exchanged and compared: the invitation carries the buyer's extract; the seller
		// accepts it and processes it (SVERKA_PROCESS): its own extract from its sales book is compared with the
		// buyer's, the result (with the differences) goes back and the inviting party takes it in.
		[Fact]
		public void ExtractsAreExchangedAndCompared()
		{
			startPortal(new[] { A[0], A[1], "ООО Продавец" }, new[] { B[0], B[1], "ООО Покупатель" });
			CourierAbonent seller = sverkaAccount("ООО Продавец", A);
			var certA = myCert("ООО Продавец");
			portalUser(seller);
			importBook(writeBook("NO_NDS.9_7701_7701_7701000001770101001_20240720_1.xml", false,
				line("101", "10.04.2024", B, 200m, 1200m), line("102", "15.05.2024", B, 100m, 650m)));
			CourierAbonent buyer = sverkaAccount("ООО Покупатель", B);
			var certB = myCert("ООО Покупатель");
			portalUser(buyer);
			new CourierAbonent { Name = "Сервер Сверки", code = "SVSERVER", subjectIdentifier = "SVSERVER", type = "СверкаСервер" }.insert();
			importBook(writeBook("NO_NDS.8_7702_7702_7702000002770201001_20240720_1.xml", true,
				line("101", "10.04.2024", A, 200m, 1200m), line("102", "15.05.2024", A, 100m, 600m)));
			CourierDocument inv = makeInvitations().Single();
			Dialogs dialogs;
			using (dialogs = new Dialogs((f, text) => DialogResult.OK))
			{
				cardCert(inv.recipient, certA);
				Assert.True(inv.getDocPlugin().performAction("SIGN", ""));
				Assert.True(inv.getDocPlugin().performAction("CRYPT", ""));
				mainForm.runAction("EXCHANGE_SVERKA_HTTP");

				string login = "admin" + A[0];
				Assert.True(engine.switchUserAccount(ref login, seller.Id));
				mainForm.runAction("EXCHANGE_SVERKA_HTTP");
				CourierDocument received = AGenericDBRecord.get<CourierDocument>("DOC_RECIPIENT_ABN_ID=@param1 AND DOC_INCOMING=1", seller.Id);
				cardCert(AGenericDBRecord.get<CourierAbonent>("ABN_ID=@param1", received.senderAbnId), certB);
				Assert.True(received.getDocPlugin().performAction("SVERKA_ACCEPT_INVITATION", ""));
				Assert.True(received.getDocPlugin().performAction("SVERKA_PROCESS", ""));
				foreach (CourierDocument answer in AGenericDBRecord.getAll<CourierDocument>("DOC_SENDER_ABN_ID=@param1 AND DOC_STATE='CHECKED'", "DOC_ID", seller.Id))
				{
					Assert.True(answer.getDocPlugin().performAction("SIGN", ""));
					Assert.True(answer.getDocPlugin().performAction("CRYPT", ""));
				}
				mainForm.runAction("EXCHANGE_SVERKA_HTTP");

				login = "admin" + B[0];
				Assert.True(engine.switchUserAccount(ref login, buyer.Id));
				mainForm.runAction("EXCHANGE_SVERKA_HTTP");
			}
			// the only errors: the comparison's view, whose template (xml/9000006_1.00.xsl) the test host does not find
			Assert.All(dialogs.Errors, e => Assert.True(e.Contains("шаблон просмотра") || e.Contains("Не удалось открыть"), e));
			// the result shown on comparison is addressed to the buyer, as the one sent
			Assert.DoesNotContain(dialogs.Seen, t => t.Contains("SVERKA_RESULT_" + A[0] + A[1] + "_" + A[0] + A[1]));
			CourierDocument result = AGenericDBRecord.get<CourierDocument>("DOC_RECIPIENT_ABN_ID=@param1 AND DOC_INCOMING=1 AND DOC_TYPE_ID IN (SELECT DT_ID FROM DOC_TYPES WHERE DT_CODE='Результат')", buyer.Id);
			Assert.Equal("PROCESSED", result.state);
			string resultXml = Encoding.GetEncoding(1251).GetString(result.getFile());
			Assert.Contains("Расхождение значения 'Сумма': 600.00 против 650.00 в СФ 102", resultXml);
			// both sides see the chain ended with differences
			Assert.Equal("EOD_UU", AGenericDBRecord.get<CourierDocument>("DOC_ID=@param1", inv.Id).extState);
		}
}
}
