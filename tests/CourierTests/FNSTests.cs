/*
 * Checks the program's FNS document handling at three levels. FNSTests parses or builds single XML
 * fragments in memory, with no engine. FNSOldTests gives each test a new engine, a SQL CE database
 * in a temp folder, a taxpayer saved through its card form and a main window, then runs
 * old-generation jobs through action tags while Dialogs answers modal windows from a timer.
 * FNS534Tests builds on ExchangeTests.ProgramWithMailServer: deliver packs signed, encrypted
 * containers from the tax office into the taxpayer's mailbox folder, so receiving, answering and
 * sending can be checked end to end. Both engine classes sit in the "database" xUnit collection,
 * so their tests never run in parallel with each other over the static database adapter and engine
 * state.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Courier.NET.engine;
using Courier.NET.ui.classforms;
using Courier.NET.Utils;
using MelveLin.mns;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents.FZ229;
using System.Collections.Generic;
using System.Windows.Forms;
using Courier.NET;
using Courier.NET.DB;
using MelveLin.DB;
using MelveLin.GUI;
using MelveLin.network;
using MelveLin.transport;
using MelveLin.util;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using Xunit;

namespace CourierTests
{
	/// <summary>
	/// Every test here builds its input in memory and asserts on the parsed fields or the generated
	/// XmlElement, so it needs no database, engine or window.
	/// </summary>
	public class FNSTests
	{
		// --- 534 abonent details (sender/recipient blocks of receipts and notices) ---

		[Fact]
		public void AbonentWithFourDigitCodeIsWrittenAsTaxOfficeCode()
		{
			var xml = new XmlDocument();
			// These tests show generateXml picking the element from the code in inn: four
			// characters give КодНО with the code as its text, three give СпецОперат with the code
			// in ИденСОС, and a twelve-digit INN gives the element named by the third argument.
			var node = new AbonentInfo() { inn = "7701", name = "ИФНС 1" }.generateXml(xml, "ЮЛ", "ФЛ");
			Assert.Equal("КодНО", node.Name);
			Assert.Equal("7701", node.InnerText);
		}

		[Fact]
		public void AbonentWithThreeDigitCodeIsWrittenAsSpecialOperator()
		{
			var xml = new XmlDocument();
			// The three-character code may hold letters; it goes into the ИденСОС attribute, not
			// into the element's text as the four-character tax office code does.
			var node = new AbonentInfo() { inn = "2AE", name = "Оператор" }.generateXml(xml, "ЮЛ", "ФЛ");
			Assert.Equal("СпецОперат", node.Name);
			Assert.Equal("2AE", node.GetAttribute("ИденСОС"));
		}

		[Fact]
		public void EntrepreneurNameIsSplitIntoFioWithoutPrefix()
		{
			var xml = new XmlDocument();
			// The leading "ИП" word is dropped, and the remaining three words fill Фамилия, Имя
			// and Отчество in that order.
			var node = new AbonentInfo() { inn = "770100000001", name = "ИП Иванов Иван Иванович" }.generateXml(xml, "ЮЛ", "ФЛ");
			Assert.Equal("ФЛ", node.Name);
			Assert.Equal("770100000001", node.GetAttribute("ИННФЛ"));
			var fio = (XmlElement)node.SelectSingleNode("ФИО");
			Assert.Equal("Иванов", fio.GetAttribute("Фамилия"));
			Assert.Equal("Иван", fio.GetAttribute("Имя"));
			Assert.Equal("Иванович", fio.GetAttribute("Отчество"));
		}

		[Fact]
		public void UnknownPersonInnIsLeftOut()
		{
			var xml = new XmlDocument();
			// An INN of twelve zeros counts as unknown, so ИННФЛ is left out. With a one-word
			// name, Имя is still written, as a single space, rather than left absent.
			var node = new AbonentInfo() { inn = "000000000000", name = "Петров" }.generateXml(xml, "ЮЛ", "ФЛ");
			Assert.False(node.HasAttribute("ИННФЛ"));
			Assert.Equal(" ", ((XmlElement)node.SelectSingleNode("ФИО")).GetAttribute("Имя"));
		}

		// --- Receipt of a 534 report (КвитПрием) ---

		[Fact]
		public void ReportReceiptGivesRegistrationNumberAndDates()
		{
			var xml = new XmlDocument();
			// The dates are in dd.MM.yyyy form. The asserts below trace the mapping: ДатаПредст
			// becomes sendDate, ДатаПост recvDate and ДатаПрин acceptDate, while РегНом and
			// ОтчетГод give regNumber and reportYear.
			xml.LoadXml("<СвКвит ДатаПрин=\"12.02.2024\" НомКорр=\"0\" ИмяОбрабФайла=\"NO_NDS_7701_7701_7701000000770101001_20240210_A\" " +
				"КНД=\"1151001\" Период=\"21\" ОтчетГод=\"2023\" ДатаПост=\"11.02.2024\" РегНом=\"12345678\" ДатаПредст=\"10.02.2024\"/>");
			var info = new GenericNotificationInfo();
			info.parse(xml.DocumentElement);
			Assert.Equal("12345678", info.regNumber);
			Assert.Equal(2023, info.reportYear);
			Assert.Equal(new DateTime(2024, 2, 10), info.sendDate);
			Assert.Equal(new DateTime(2024, 2, 11), info.recvDate);
			Assert.Equal(new DateTime(2024, 2, 12), info.acceptDate);
		}

		[Fact]
		public void ReportReceiptWithoutAcceptDateIsRefused()
		{
			var xml = new XmlDocument();
			// This receipt has no ДатаПрин and no РегНом. ThrowsAny accepts any exception type, so
			// the test only pins that parse refuses it, not how.
			xml.LoadXml("<СвКвит ОтчетГод=\"2023\" ДатаПост=\"11.02.2024\" ДатаПредст=\"10.02.2024\"/>");
			Assert.ThrowsAny<Exception>(() => new GenericNotificationInfo().parse(xml.DocumentElement));
		}

		// --- FZ229: documents of the tax office (ON_DOCNPNO) ---

		private const string DOCNPNO = "<?xml version=\"1.0\" encoding=\"windows-1251\"?>" +
			"<Файл ИдФайл=\"ON_DOCNPNO_7701_7701000000770101001_7701_20240105_ABC\" ВерсФорм=\"5.01\">" +
			"<Документ КНД=\"1184002\" ДатаДок=\"05.01.2024\">" +
			"<СвНП><НПЮЛ НаимОрг=\"Ромашка\" ИННЮЛ=\"7701000000\" КПП=\"770101001\"/></СвНП>" +
			"<СвОтпр><ОтпрНО КодНО=\"7701\" НаимНО=\"ИФНС 1\"/></СвОтпр>" +
			"<ДокПредстНО><ДокТабл КНД=\"1165050\" НомДок=\"12\" ДатаДок=\"04.01.2024\"><ИмяФайл>TR_A</ИмяФайл><ИмяФайл>TR_B</ИмяФайл></ДокТабл>" +
			"<ДокТабл КНД=\"1165014\" НомДок=\"13\" ДатаДок=\"03.01.2024\"><ИмяФайл>TR_C</ИмяФайл></ДокТабл></ДокПредстНО>" +
			"</Документ></Файл>";

		[Fact]
		public void DemandListsEachTaxOfficeDocumentWithItsFiles()
		{
			// The bytes are encoded in windows-1251 to match the declaration inside DOCNPNO. Payer
			// and recipient both come from the СвНП block, and the sender is the КодНО of ОтпрНО.
			var doc = new FZ229DOCNPNO_501Document();
			doc.parse(Encoding.GetEncoding(1251).GetBytes(DOCNPNO));
			Assert.Equal("7701000000", doc.payerInfo.inn);
			Assert.Equal("7701000000", doc.rcptInfo.inn);
			Assert.Equal("7701", doc.senderInfo.inn);
			// Each ДокТабл becomes one entry, in document order. Its ИмяФайл children become
			// Filenames, again in order, so the first entry holds two names and the second holds
			// one.
			Assert.Equal(2, doc.InfoSoobDataList.Count);
			var first = doc.InfoSoobDataList[0];
			Assert.Equal("12", first.DocNumber);
			Assert.Equal(new DateTime(2024, 1, 4), first.DocDate);
			Assert.Equal(new[] { "TR_A", "TR_B" }, first.Filenames.ToArray());
		}

		[Fact]
		public void NotAFormatFileIsRefused()
		{
			// The root is not Файл, so the parse has to fail. Any exception type satisfies the
			// test.
			Assert.ThrowsAny<Exception>(() => new FZ229InfSoobDoc().parse(Encoding.UTF8.GetBytes("<root/>")));
		}

		// --- bank guarantee details ---

		[Fact]
		public void BankGuaranteeDetailsAreRead()
		{
			// СумГар uses a point as decimal separator and is expected back as the decimal
			// 1500.50. The sender's INN and KPP are taken from the НПЮЛ of СвНП.
			string x = "<Файл ИдФайл=\"ON_SVBANKGAR_1\"><Документ КНД=\"1114319\"><СвНП><НПЮЛ ИННЮЛ=\"7701000000\" КПП=\"770101001\"/></СвНП>" +
				"<СвГар НомГар=\"Г-1\" СумГар=\"1500.50\" ДатаВыдГар=\"01.02.2024\" ВалГар=\"643\"/></Документ></Файл>";
			var bg = new BankGarantDocument();
			bg.parse(Encoding.UTF8.GetBytes(x));
			Assert.Equal("7701000000", bg.senderInfo.inn);
			Assert.Equal("770101001", bg.senderInfo.kpp);
			Assert.Equal("Г-1", bg.BankGarantNum);
			Assert.Equal(1500.50m, bg.BankGarantSum);
			Assert.Equal(new DateTime(2024, 2, 1), bg.BankGarantIssueDate);
			Assert.Equal("643", bg.BankGarantCurrency);
		}

		// --- register filter (UT229 registers) ---

		private class KeepEven : IXMLFilterPlugin
		{
			/// <summary>
			/// Only Стр elements go through the filter plug-in. Any other element, such as Итог, is
			/// copied into the result untouched.
			/// </summary>
			public bool isTagFilterable(XmlNode node) { return node.Name == "Стр"; }
			public bool showFilterForm() { return true; }
			/// <summary>
			/// Keeps a row when its N attribute parses to an even integer: of the rows 1, 2, 4 and
			/// 6, the rows 2, 4 and 6 qualify.
			/// </summary>
			public bool isTagNeeded(XmlNode node) { return int.Parse(node.Attributes["N"].Value) % 2 == 0; }
		}

		[Fact]
		public void RegisterFilterKeepsNeededRowsUpToTheLimit()
		{
			string x = "<Реестр><Стр N=\"1\"/><Стр N=\"2\"/><Стр N=\"4\"/><Стр N=\"6\"/><Итог/></Реестр>";
			var util = new XmlTagFilterUtil();
			// The limit caps how many filterable rows are kept. Row 1 is dropped as odd, rows 2
			// and 4 are kept, and row 6, although needed, is past the limit of two. TagsCount
			// therefore reports 2.
			util.setMaxFilterTags(2);
			XmlDocument res = util.filterXmlStream(new MemoryStream(Encoding.UTF8.GetBytes(x)), new KeepEven(), null);
			Assert.Equal(2, util.TagsCount);
			// The comparison is against OuterXml, so it also pins the serialisation form of the
			// empty elements, with a space before the slash.
			Assert.Equal("<Реестр><Стр N=\"2\" /><Стр N=\"4\" /><Итог /></Реестр>", res.OuterXml);
		}
	
		// --- ION request (5.0x) header: service, period, reply format ---

		[Fact]
		public void IonRequestHeaderGivesServiceAndPeriod()
		{
			string x = "<?xml version=\"1.0\" encoding=\"windows-1251\"?><Файл ИдФайл=\"IU_ZAPR_7701_7701_7701000000770101001_20240105_1\" ВерсФорм=\"5.01\">" +
				"<Документ КНД=\"1166101\" ДатаДок=\"05.01.2024\"><СвНП><НПЮЛ НаимОрг=\"Ромашка\" ИННЮЛ=\"7701000000\" КПП=\"770101001\"/></СвНП>" +
				"<ЗапрИнфУсл ИФНС=\"7701\" КодЗапр=\"3\" ФормОтв=\"XML\"><ПеречНалДекл ДатаНач=\"01.01.2023\" ДатаКон=\"31.12.2023\" УслВыбОтч=\"1\"/></ЗапрИнфУсл>" +
				"<Подписант ПрПодп=\"1\"><ФИО Фамилия=\"Иванов\" Имя=\"Иван\"/></Подписант></Документ></Файл>";
			// The parser takes the file's name as well as its bytes. The bytes are windows-1251,
			// as the declaration states.
			var p = new MNSION5FileParser("XDesc");
			p.parse("IU_ZAPR_7701_7701_7701000000770101001_20240105_1.xml", Encoding.GetEncoding(1251).GetBytes(x));
			// ServiceCode comes from КодЗапр, ReplyType from ФормОтв, and DateFrom and DateTo from
			// ДатаНач and ДатаКон of ПеречНалДекл.
			Assert.Equal("3", p.ServiceCode);
			Assert.Equal("XML", p.ReplyType);
			Assert.Equal(new DateTime(2023, 1, 1), p.DateFrom);
			Assert.Equal(new DateTime(2023, 12, 31), p.DateTo);
			// SignerFIO joins Фамилия and Имя of the Подписант with a single space. Without an
			// Отчество there is no trailing part.
			Assert.Equal("Иванов Иван", p.SignerFIO);
			Assert.Equal("Перечень бухгалтерской и налоговой отчетности", p.GetServiceName(p.ServiceCode));
		}

		// --- inventory of documents sent on a demand: files by kind ---

		[Fact]
		public void InventorySortsFilesIntoFormalizedScansAndSignatures()
		{
			// One element of each kind is present, so each list below must hold exactly one name.
			// ИмяФайл and ИмяФайлЭП are split into separate lists per kind, and ДокPDF has no
			// signature file.
			string x = "<?xml version=\"1.0\" encoding=\"windows-1251\"?><Файл ИдФайл=\"ON_DOCNPNO_1\" ВерсФорм=\"5.02\"><Документ КНД=\"1184002\">" +
				"<ДокФорм ИмяФайл=\"ON_NSCHFDOPPR_1\" ИмяФайлЭП=\"ON_NSCHFDOPPR_1_SGN\"/>" +
				"<ДокСкан ИмяФайл=\"scan1\" ИмяФайлЭП=\"scan1_notary\"/><ДокPDF ИмяФайл=\"act\"/></Документ></Файл>";
			var p = new ONDOCNPNO502Parser("XDesc");
			p.parse("ON_DOCNPNO_1.xml", Encoding.GetEncoding(1251).GetBytes(x));
			Assert.Equal(new[] { "ON_NSCHFDOPPR_1" }, p.attXMLNames.ToArray());
			Assert.Equal(new[] { "ON_NSCHFDOPPR_1_SGN" }, p.attSignNames.ToArray());
			Assert.Equal(new[] { "scan1" }, p.attScanNames.ToArray());
			Assert.Equal(new[] { "scan1_notary" }, p.attScanSignNames.ToArray());
			Assert.Equal(new[] { "act" }, p.attPDFNames.ToArray());
		}
	}

	/// <summary>
	/// FNS jobs of the older generation (ZIV/ION requests, EGRUL, old formats and plain text,
	/// НП-Мини) from the program's start: the engine as Main starts it, a new database, the
	/// taxpayer saved through its card and its tax office; the jobs run through the action tags of
	/// config/actions.xml as the main window runs them. Modal windows are answered by Dialogs.
	/// </summary>
	[Collection("database")]
	public class FNSOldTests : IDisposable
	{
		/// <summary>
		/// Each xUnit test gets a new instance of this class, so every test has its own temp
		/// folder, database file and filestore under dir.
		/// </summary>
		private readonly string dir;
		private readonly CourierEngine engine;
		private readonly CourierNETMainForm mainForm;
		private readonly CourierAbonent np;

		/// <summary>
		/// The order of these steps matters. The adapter exists before the engine opens it. The
		/// static adapter and filestore are set before the engine starts. The user and local
		/// organization are set before the main window is built and initialised from the config
		/// directory.
		/// </summary>
		public FNSOldTests()
		{
			dir = Path.Combine(Path.GetTempPath(), "fnsold_" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			// The SQL CE database file lives inside the test's own temp folder, with an empty user
			// and password.
			CourierDBAdapter adapter = CourierDBConnFactory.getDBAdapter("SQLCE", "Data Source=" + Path.Combine(dir, "courier6.sdf"), "", "");
			string bin = programDir();
			// The engine is built from the bin folder found by programDir, so its config and
			// plug-ins are the program's own.
			engine = Program.createEngine(bin);
			// incoming documents skipped by an earlier exchange were of another database
			Courier.NET.standard_actions.StandardExchangeAction.incomingDocsToSkip.Clear();
			// The database is opened after the static skip list is cleared, so no document id left
			// from an earlier test's database is skipped.
			Program.openDatabase(engine, adapter);
			// AGenericDBRecord.Adapter is static: the get and insert calls below and in the tests
			// go through it, so it has to point at this test's database before the card saves the
			// taxpayer.
			AGenericDBRecord.Adapter = adapter;
			engine.Filestore = new CourierFilestore(Path.Combine(dir, "filestore"));
			Program.startEngine(engine);
			CourierUser user = new CourierUser() { login = "admin", name = "Администратор" };
			engine.setUserWithoutRelogin(user);
			// init runs before the fields are filled. The save goes through the card form itself,
			// and using disposes the form afterwards.
			using (TaxpayerEditForm card = new TaxpayerEditForm()) {
				card.init(engine);
				card.nameTextBox.Text = "ООО Ромашка";
				card.codeTextBox.Text = "7701000001";
				card.TaxCodeBox.Text = "7701";
				card.KPPEditBox.Text = "770101001";
				card.emailTextBox.Text = "np7701000001@test.local";
				card.identifierTextBox.Text = "2AE7701000001";
				card.saveAbonent();
			}
			// The taxpayer is read back by type НП and its code to get the Id that the user, the
			// local organization and the NP-Mini test use.
			np = AGenericDBRecord.get<CourierAbonent>("ABN_TYPE='НП' AND ABN_CODE=@param1", "7701000001");
			// The user is linked to the taxpayer before it is inserted, so the stored user row
			// already carries abnId.
			user.abnId = np.Id;
			user.insert();
			// This tax office's code matches the code entered in TaxCodeBox, so documents
			// addressed to it find their recipient abonent.
			new CourierAbonent() { type = "НО", code = "7701", Name = "ИФНС России № 1 по г. Москве", email = "ifns7701@test.local" }.insert();
			engine.setLocalOrganization(np);
			mainForm = new CourierNETMainForm(engine, engine.getGUI());
			// The main form is registered with the GUI before initMainForm, which builds the
			// window from Program.ConfigDir.
			engine.getGUI().setMainForm(mainForm);
			engine.getGUI().initMainForm(Program.ConfigDir);
			// Reading Handle makes WinForms create the main window's handle now, although the
			// window is never shown.
			IntPtr mainWindow = mainForm.Handle;
		}

		public void Dispose()
		{
			// The form is disposed before the folder is deleted. An IOException from the delete is
			// ignored, so cleanup does not change the test's outcome.
			mainForm.Dispose();
			try { Directory.Delete(dir, true); } catch (IOException) { }
		}

		static string programDir()
		{
			// Walks up from the test's base directory until a folder has bin/config and
			// bin/Plugins. TrimEnd is needed because GetDirectoryName of a path ending in a
			// separator returns that same folder; after trimming it returns the parent. The loop
			// ends when GetDirectoryName returns null at the root.
			for (string d = AppDomain.CurrentDomain.BaseDirectory; d != null; d = Path.GetDirectoryName(d.TrimEnd(Path.DirectorySeparatorChar)))
				if (Directory.Exists(Path.Combine(d, "bin", "config")) && Directory.Exists(Path.Combine(d, "bin", "Plugins")))
					return Path.Combine(d, "bin");
			// Reached only after the root was passed without finding such a bin folder.
			throw new DirectoryNotFoundException("bin/ with config/ and Plugins/");
		}

		/// <summary>
		/// Answers each modal window as it is shown: answer gets the form and its texts and returns the
		/// result to close it with (DialogResult.None leaves it open); Seen keeps the texts of every window.
		/// </summary>
		sealed class Dialogs : IDisposable
		{
			/// <summary>
			/// Holds the texts of each window in the order the windows were first seen. Tests join
			/// them into assertion messages.
			/// </summary>
			public readonly List<string> Seen = new List<string>();
			/// <summary>
			/// Remembers each form's answer, including DialogResult.None, so the answer callback
			/// runs only once per form.
			/// </summary>
			private readonly Dictionary<Form, DialogResult> answered = new Dictionary<Form, DialogResult>();
			/// <summary>
			/// A Windows Forms timer raises Tick on the UI thread's message loop. It therefore
			/// keeps firing while a modal ShowDialog loop pumps messages, which is when the windows
			/// need answering.
			/// </summary>
			private readonly Timer timer = new Timer() { Interval = 50 };

			public Dialogs(Func<Form, string, DialogResult> answer)
			{
				timer.Tick += (s, e) => {
					// OpenForms is copied with ToList because setting DialogResult can close a
					// form and change the collection during the loop.
					foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
						if (f.Modal && f.Visible && answered.ContainsKey(f)) {
							// A form whose stored answer is None is skipped here on every tick, so
							// it stays open until some other code closes it.
							if (answered[f] != DialogResult.None)
								f.DialogResult = answered[f]; // one answered before its modal loop ran is still open: answered again
						}
						else if (f.Modal && f.Visible) {
							// A modal, visible form not seen before: its texts are recorded and
							// the callback is asked once. The result is stored even when it is
							// None.
							string text = texts(f);
							Seen.Add(text);
							DialogResult r = answered[f] = answer(f, text);
							if (r != DialogResult.None)
								f.DialogResult = r;
						}
				};
				timer.Start();
			}

			static string texts(Control c)
			{
				// Recurses depth first: the control's own Text, a newline, then the texts of its
				// children. For a form "Q" with a label "L" and a button "OK", the result is
				// "Q\nL\n\nOK\n", because every leaf ends with its own newline.
				return c.Text + "\n" + String.Join("\n", c.Controls.Cast<Control>().Select(texts));
			}

			public void Dispose()
			{
				// Only the timer is stopped. Forms still open stay as they are.
				timer.Dispose();
			}
		}

		[Fact]
		public void PlainTextLetterIsImportedForTheTaxOffice()
		{
			string folder = Path.Combine(dir, "in");
			Directory.CreateDirectory(folder);
			File.WriteAllBytes(Path.Combine(folder, "letter.txt"), Encoding.GetEncoding(1251).GetBytes("Просим сообщить о состоянии расчетов."));
			// Every window of the import is answered OK. The action tag names the folder and the
			// file mask after the two asterisks.
			using (new Dialogs((f, text) => DialogResult.OK))
				Assert.True(mainForm.runAction("IMPORT TEXT * * " + folder + " letter.txt"));
			// The imported letter is found by its generated file name, which starts with T and the
			// taxpayer's INN.
			CourierDocument doc = AGenericDBRecord.get<CourierDocument>("DOC_FILENAME LIKE @param1", "T7701000001%");
			Assert.Equal("TEXT", doc.docType);
			Assert.Equal("7701", doc.getRecipient().code);
			// The pattern fixes the shape of the generated name: INN, KPP, the tax office code
			// twice, a two-digit part and an eight-digit part, then .doc.
			Assert.Matches("^T7701000001_770101001_77017701_\\d{2}_\\d{8}\\.doc$", doc.filename);
			Assert.Contains("Просим сообщить", doc.getDocContentXML());
		}

		[Fact]
		public void NPMiniOpensWithTheTaxpayerFile()
		{
			bool shown = false;
			// Every window is cancelled. shown records whether one of them was NPMiniWebForm, and
			// the windows' texts become the assertion message.
			using (Dialogs d = new Dialogs((f, text) => { shown |= f.GetType().Name == "NPMiniWebForm"; return DialogResult.Cancel; }))
				Assert.True(mainForm.runAction("NPMINI"), String.Join(" | ", d.Seen));
			Assert.True(shown);
			// np.xml is searched under the program's NP/dekl folder, in the folder whose path
			// holds BASE, the INN and KPP, and the taxpayer's Id.
			string npXml = Directory.GetFiles(Path.Combine(Application.StartupPath, "NP", "dekl"), "np.xml", SearchOption.AllDirectories)
				.First(f => f.Contains("BASE7701000001770101001_" + np.Id));
			XmlDocument x = new XmlDocument();
			x.Load(npXml);
			Assert.Equal("7701000001", x.SelectSingleNode("//ЮЛ/@ИННЮЛ").Value);
			Assert.Equal("7701", x.SelectSingleNode("//Налогоплательщик/@ИФНС").Value);
			// This folder lies outside the test's temp folder, so Dispose does not remove it; it
			// is deleted here.
			Directory.Delete(Path.GetDirectoryName(npXml), true);
		}

		[Fact]
		public void EgrulRequestIsMadeInItsFormAndSigned()
		{
			// The ЕГРН operator abonent is created and linked to the taxpayer through the EGRN_SOS
			// property. The request needs both.
			new CourierAbonent() { type = "ЕГРН", code = "EGRN01", Name = "Оператор ЕГРН", email = "egrn@test.local" }.insert();
			np.setExtInfoProperty("EGRN_SOS", "EGRN01");
			using (new Dialogs((f, text) => {
				// Only the query form gets the INN typed into its control named INN. Every window,
				// that form included, is then closed with OK.
				if (f is CourierPluginNalogPFR.standard_plugins.egrul.EGRULQueryForm)
					f.Controls.Find("INN", true)[0].Text = "7702000002";
				return DialogResult.OK;
			}))
				Assert.True(mainForm.runAction("CREATE EGRUL REQUEST"));
			CourierDocument doc = AGenericDBRecord.get<CourierDocument>("DOC_FILENAME LIKE @param1", "EGRUL_7701000001_770101001_%");
			Assert.Equal("CHECKED", doc.state);
			Assert.Contains("ИНН:7702000002", doc.description);
			// The request is read back from the filestore by the document's Id and file name,
			// decoded as UTF-8.
			string request = Encoding.UTF8.GetString(engine.getFileStore().readFile(doc.Id, doc.filename));
			Assert.Contains("7702000002", request);

			// signed with the certificate of the taxpayer's INN, as EGRULSignDocPlugin requires
			System.Security.Cryptography.X509Certificates.X509Certificate2 cert = TransportTests.makeGostCert("Иванов Иван,1.2.643.3.131.1.1=7701000001");
			// The certificate is stored for the current user with SignRights 1, so the SIGN action
			// can find it.
			new CourierCert() { UserId = engine.User.Id, Thumbprint = cert.Thumbprint, OwnerFIO = "Иванов Иван", SignRights = 1,
				CertFile = cert.RawData, StartDate = cert.NotBefore, EndDate = cert.NotAfter }.insert();
			using (new Dialogs((f, text) => DialogResult.OK))
				Assert.True(doc.getDocPlugin().performAction("SIGN", null));
			// The document is read again by DOC_ID to see the state and signature written by SIGN.
			doc = AGenericDBRecord.get<CourierDocument>("DOC_ID=@param1", doc.Id);
			Assert.Equal("SIGNED", doc.state);
			Assert.Single(doc.getSignatures(false, false));
		}

		[Fact]
		public void IonRequestIsMadeInItsForm()
		{
			using (new Dialogs((f, text) => {
				// Only CreateInfoRequestForm gets its tax office set. Every window, that one
				// included, is answered OK.
				Courier.NET.CreateInfoRequestForm form = f as Courier.NET.CreateInfoRequestForm;
				if (form != null)
					form.taxAgency.setValue("7701");
				return DialogResult.OK;
			}))
				Assert.True(mainForm.runAction("CREATE ION-REQUEST"));
			CourierDocument doc = AGenericDBRecord.get<CourierDocument>("DOC_FILENAME LIKE @param1", "NP_NO_7701_7701000001770101001_%");
			// Type, version and state are compared as one string, so a mismatch shows all three at
			// once.
			Assert.Equal("ION-REQUEST 1.01 CHECKED", doc.docType + " " + doc.version + " " + doc.state);
			Assert.Equal("7701", doc.getRecipient().code);
			Assert.Contains("7701000001", Encoding.GetEncoding(1251).GetString(engine.getFileStore().readFile(doc.Id, doc.filename)));

			// viewed by the template of its ТипИнф and version (under the test runner none is beside it: the name is told)
			using (Dialogs seen = new Dialogs((f, text) => DialogResult.OK))
			{
				Assert.True(doc.getDocPlugin().performAction("VIEW", null));
				// The viewer reports the path of the template it looked for. That path contains
				// the ТипИнф and the version of the request.
				Assert.Contains(seen.Seen, t => t.Contains("/xml/ЗАПРОСИНФУСЛ_1.01.xsl"));
			}

			// the 4.0x form writes the chosen conditions by their codes: the kind of reports listed, the extract's grouping
			var f4 = new CourierPluginNalogPFR.CreateInfoRequest4Form("4.03") { Document = doc };
			f4.init(engine);
			// OnShown is protected, so it is called through reflection to run what the form does
			// on showing without displaying it.
			typeof(Form).GetMethod("OnShown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(f4, new object[] { EventArgs.Empty });
			// Worked cases: requestType index 2 with requestParam3 index 2 writes УслВыбОтч="3",
			// and requestType index 1 writes УслФорВып="1".
			f4.requestType.SelectedIndex = 2;
			f4.requestParam3.SelectedIndex = 2;
			Assert.Contains("УслВыбОтч=\"3\"", f4.generateXml());
			f4.requestType.SelectedIndex = 1;
			Assert.Contains("УслФорВып=\"1\"", f4.generateXml());
		}

		/// <summary>A report of the old text format (3.x, code page 866): the file's header, @@@, the document's header and
		/// its blocks after ===, as its import and its check read it</summary>
		const string OldReport = "ИдФайл:O7701234567_770101001_77017701_25_00000001\r\nТипИнф:ОТЧЕТНОСТЬ НП\r\n@@@\r\nИдДок:00000001\r\n===\r\n" +
			"КНД:1151001\r\nВерФОтч:3.00\r\nИННЮЛ:7701234567\r\nКПП:770101001\r\nКодНО:7701\r\nНаимОрг:ООО Ромашка\r\nПериодОтч:24\r\nГодПериодОтч:2024\r\n###\r\n";

		[Fact]
		public void OldFormatReportAndPlainTextLetterAreImportedAndSentByOldFormatMail()
		{
			// ProgramWithMailServer supplies its own folder, engine, dialog log and mailboxes, and
			// disposing it ends the run.
			using (var p = new ExchangeTests.ProgramWithMailServer())
			{
				string folder = Path.Combine(p.Dir, "in");
				Directory.CreateDirectory(folder);
				// The report is written in code page 866, as OldReport describes; the letter is
				// written in windows-1251.
				File.WriteAllBytes(Path.Combine(folder, "O7701234567_770101001_77017701_25_00000001.txt"), Encoding.GetEncoding(866).GetBytes(OldReport));
				File.WriteAllBytes(Path.Combine(folder, "letter.txt"), Encoding.GetEncoding(1251).GetBytes("Просим сообщить о состоянии расчетов."));
				Assert.True(p.Engine.performAction("IMPORT NALOG * * " + folder + " O7701234567_770101001_77017701_25_00000001.txt"), String.Join("\n", p.Dialogs));
				Assert.True(p.Engine.performAction("IMPORT TEXT * * " + folder + " letter.txt"), String.Join("\n", p.Dialogs));
				// Outgoing documents ordered by DOC_ID come back in import order, so the report is
				// first and the letter second.
				List<CourierDocument> docs = AGenericDBRecord.getAll<CourierDocument>("DOC_INCOMING=@param1", "DOC_ID", false);
				Assert.Equal(new[] { "NALOG", "TEXT" }, docs.Select(d => d.docType).ToArray());
				Assert.Equal("CHECKED", docs[0].state);
				foreach (CourierDocument doc in docs)
				{
					// Each document is signed with the user's crypt certificate through its sign
					// plug-in before it is encrypted.
					Assert.True(p.Engine.PluginsManager.getSignDocPlugin(doc).sign(p.Engine.User.getCryptCert()), String.Join("\n", p.Dialogs));
					DefaultDocumentPlugin type = (DefaultDocumentPlugin)p.Engine.PluginsManager.getDocPlugin(doc.docType);
					// The record is reloaded so the plug-in sees the state and files written by
					// signing before CRYPT runs.
					doc.getById(doc.Id);
					type.setDocument(doc);
					Assert.True(type.performAction("CRYPT"), String.Join("\n", p.Dialogs));
				}
				// One old-format exchange sends both documents: two messages in the tax office's
				// mailbox, and both documents SENT.
				Assert.True(p.Engine.performAction("EXCHANGE_MAIL_OLD"), String.Join("\n", p.Dialogs));
				Assert.Equal(2, p.Mailbox("7701@mail.local").Count);
				foreach (CourierDocument doc in docs)
				{
					doc.getById(doc.Id);
					Assert.Equal("SENT", doc.state);
				}
			}
		}
	}
}

namespace CourierTests
{
	/// <summary>
	/// FNS 534 jobs from the program's start (ExchangeTests.ProgramWithMailServer: the engine as Main
	/// starts it, a new database, the main window, the taxpayer on the stand-in mail server and its
	/// tax office); files are imported with the IMPORT action tag as the menu runs it, documents go on
	/// through their document plug-in's actions. Dialogs are answered OK and kept in p.Dialogs.
	/// </summary>
	[Collection("database")]
	public class FNS534Tests
	{
		/// <summary>
		/// Each call makes a new folder, so the file mask given to IMPORT matches only this file.
		/// The bytes are windows-1251 to match the declaration written by file.
		/// </summary>
		static string importFolder(ExchangeTests.ProgramWithMailServer p, string name, string xml)
		{
			string folder = Path.Combine(p.Dir, "import_" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			File.WriteAllBytes(Path.Combine(folder, name), Encoding.GetEncoding(1251).GetBytes(xml));
			return folder;
		}

		/// <summary>
		/// The upper-case GUID makes each file id unique, so imported finds this test's document
		/// only.
		/// </summary>
		static string fileId(string prefix)
		{
			return prefix + "_7701_7701_7701234567770101001_20250120_" + Guid.NewGuid().ToString().ToUpper();
		}

		/// <summary>
		/// Wraps the document XML in a Файл root with ИдФайл, ВерсПрог and ВерсФорм, under a
		/// windows-1251 declaration.
		/// </summary>
		static string file(string id, string format, string documentXml)
		{
			return "<?xml version=\"1.0\" encoding=\"windows-1251\"?><Файл ИдФайл=\"" + id + "\" ВерсПрог=\"1\" ВерсФорм=\"" + format + "\">" + documentXml + "</Файл>";
		}

		/// <summary>
		/// Carries the same INN and KPP that fileId puts into the file names, plus a Подписант with
		/// right 1.
		/// </summary>
		const string Payer = "<СвНП><НПЮЛ НаимОрг=\"ООО Ромашка\" ИННЮЛ=\"7701234567\" КПП=\"770101001\"/></СвНП><Подписант ПрПодп=\"1\"><ФИО Фамилия=\"Иванов\" Имя=\"Иван\"/></Подписант>";

		/// <summary>
		/// Matches by file name prefix. The wrong-format test expects null when nothing was
		/// imported.
		/// </summary>
		static CourierDocument imported(string id)
		{
			return AGenericDBRecord.get<CourierDocument>("DOC_FILENAME LIKE @param1", id + "%");
		}

		[Fact]
		public void ReportIsImportedCheckedSignedEncryptedAndSent()
		{
			using (var p = new ExchangeTests.ProgramWithMailServer())
			{
				string id = fileId("NO_NDS");
				string folder = importFolder(p, id + ".xml", file(id, "5.08", "<Документ КНД=\"1151001\" ДатаДок=\"20.01.2025\" Период=\"24\" ОтчетГод=\"2024\" КодНО=\"7701\" НомКорр=\"0\" ПоМесту=\"214\">" + Payer + "<НДС/></Документ>"));
				// The NALOGXML534 import is given the folder and the NO_*.xml mask. The dialogs
				// seen are the message on failure.
				Assert.True(p.Engine.performAction("IMPORT NALOGXML534 * * " + folder + " NO_*.xml"), String.Join("\n", p.Dialogs));
				CourierDocument doc = imported(id);
				Assert.Equal("CHECKED", doc.state);
				Assert.Equal(p.TaxOffice.Id, doc.receiverAbnId);
				Assert.Contains("1151001", doc.Code);

				DefaultDocumentPlugin type = (DefaultDocumentPlugin)p.Engine.PluginsManager.getDocPlugin(doc.docType);
				// CHECK, SIGN and CRYPT run in this order, each on a freshly reloaded record,
				// because each action depends on the state the previous one left.
				foreach (string action in new[] { "CHECK", "SIGN", "CRYPT" })
				{
					doc.getById(doc.Id);
					type.setDocument(doc);
					Assert.True(type.performAction(action, ""), action + ": " + String.Join("\n", p.Dialogs));
				}
				Assert.True(p.Engine.performAction("MAIL SEND"), String.Join("\n", p.Dialogs));
				doc.getById(doc.Id);
				Assert.Equal("SENT", doc.state);
				Assert.Single(p.Mailbox("7701@mail.local"));

				// the operator's confirmation of the date of sending (01_10), the tax office's receipt (КвитПрием, 01_04) and its processing protocol (01_07)
				reply(p, doc, "ПодтверждениеДатыОтправки", "10", "подтверждениеДатыОтправки", "PD_NONDS", "<Документ КНД=\"1166002\"/>");
				reply(p, doc, "ИзвещениеРезультатПриемаНО", "04", "квитанцияОПриеме", "KV_NONDS",
					"<Документ КНД=\"1166007\"><СвКвит ИмяОбрабФайла=\"" + id + "\" РегНом=\"00000000123456789\" ДатаПрин=\"21.01.2025\"/></Документ>");
				reply(p, doc, "ИзвещениеРезультатОбработкиНО", "07", "извещениеОВводе", "IV_NONDS",
					"<Документ КНД=\"1166002\"><СвИзвещВ ИмяОбрабФайла=\"" + id + "\"/></Документ>");
				// Receiving takes every delivered message out of the taxpayer's mailbox and
				// processes it.
				Assert.True(p.Engine.performAction("MAIL RECEIVE"), String.Join("\n", p.Dialogs));
				Assert.Empty(p.Mailbox("7701234567@mail.local"));
				doc.getById(doc.Id);
				Assert.Equal("EOD_OK", doc.extState);
				// Incoming documents that share the declaration's GUID are exactly the three
				// answers, and each must be PROCESSED.
				List<CourierDocument> answers = AGenericDBRecord.getAll<CourierDocument>("DOC_INCOMING=@param1 AND DOC_GUID=@param2", "", true, doc.GUID);
				Assert.Equal(3, answers.Count);
				Assert.All(answers, a => Assert.Equal("PROCESSED", a.state));
				// The receipt's РегНом must survive into the stored answer file.
				Assert.Contains(answers, a => a.getFile() != null && Encoding.GetEncoding(1251).GetString(a.getFile()).Contains("00000000123456789"));
				// the list names the result in the tax office's words
				Assert.Equal("Принят налоговым органом (введен)", CourierPluginNalogPFR.standard_plugins.VerboseExtDocStatePlugin.verboseExtState(doc));
				// the notices of receipt of the three answers (01_11, 01_06, 01_09) go with the next sending
				Assert.True(p.Engine.performAction("MAIL SEND"), String.Join("\n", p.Dialogs));
				// The first sending left one message. The three notices of receipt bring the total
				// to four.
				Assert.Equal(4, p.Mailbox("7701@mail.local").Count);
				// each named with the declaration's document flow, as the container inside says
				Assert.All(p.Mailbox("7701@mail.local"), f => Assert.Contains("_7701_" + doc.GUID + "_01_", File.ReadAllText(f)));
			}
		}

		/// <summary>
		/// A letter of the tax office comes unread; viewed (Документ -> Просмотр), it leaves Непрочитанные and the warning clears
		/// </summary>
		[Fact]
		public void LetterOfTheTaxOfficeIsReadWhenViewed()
		{
			using (var p = new ExchangeTests.ProgramWithMailServer())
			{
				// A tax office letter is delivered with a .txt original file name and a new GUID,
				// so it starts a flow of its own.
				deliver(p, Guid.NewGuid().ToString(), "ПисьмоНО", "03", "ПисьмоНО", "01", "письмо", "01", "PIS_NOPIS_7701_7701_7701234567770101001_20250121_1.txt", "Просим представить пояснения");
				Assert.True(p.Engine.performAction("MAIL RECEIVE"), String.Join("\n", p.Dialogs));
				var main = (CourierNETMainForm)p.Engine.getGUI().getMainForm();
				// Opening the folder node fills the main window's list. Column 2 holds the state
				// shown for the letter.
				p.Engine.getGUI().openFolderNode(new TreeNode("UNREAD_MESSAGES") { Tag = "UNREAD_MESSAGES" });
				Assert.Equal("Обработан", main.getDocList().Items[0].SubItems[2].Text);
				Assert.Contains("Есть непрочитанные входящие", main.getWarningsLabel().Text);
				// VIEW acts on the selected row. Afterwards the letter is no longer unread, so the
				// list becomes empty and the warning disappears.
				main.getDocList().Items[0].Selected = true;
				Assert.True(main.runAction("VIEW"), String.Join("\n", p.Dialogs));
				Assert.Empty(main.getDocList().Items);
				Assert.DoesNotContain("Есть непрочитанные входящие", main.getWarningsLabel().Text);
			}
		}

		[Fact]
		public void DemandOfTheTaxOfficeIsReceivedAndAnsweredWithAReceipt()
		{
			using (var p = new ExchangeTests.ProgramWithMailServer())
			{
				string guid = Guid.NewGuid().ToString();
				// The file name and СвНП carry this taxpayer's INN and KPP, so the demand is
				// accepted. The rejection test below uses another taxpayer's.
				string name = "ON_INFSOOB_7701234567770101001_7701234567770101001_7701_20250121_" + Guid.NewGuid().ToString("N").ToUpper();
				string xml = file(name, "5.02", "<Документ КНД=\"1184001\" ДатаДок=\"21.01.2025\">" +
					"<СвНП><НПЮЛ НаимОрг=\"ООО Ромашка\" ИННЮЛ=\"7701234567\" КПП=\"770101001\"/></СвНП>" +
					"<СвОтпр><ОтпрНО КодНО=\"7701\" НаимНО=\"ИФНС России № 1\"/></СвОтпр>" +
					"<ДокНО КНД=\"1160001\" НомДок=\"12\" ДатаДок=\"20.01.2025\"><ИмяФайл>TR_TRTREB_7701234567770101001_7701_20250120_1</ИмяФайл></ДокНО></Документ>");
				// the operator's confirmation of the date of sending travels with the demand
				string podtv = "PD_" + Guid.NewGuid().ToString("N");
				// The confirmation travels as a second document of the same container; deliver
				// signs it but does not compress or encrypt it.
				deliver(p, guid, "Документ", "10", "ДокументНО", "01", "документ", "01", name + ".xml", xml,
					new UniFormDocument { DocType = "подтверждениеДатыОтправки", DocTypeCode = "04", DocFileName = Guid.NewGuid().ToString("N") + ".bin", UseOriginalFileName = true,
						OriginalDocFileName = podtv + ".xml", DocContentType = "xml", DocContent = Encoding.GetEncoding(1251).GetBytes(file(podtv, "5.01",
						"<Документ КНД=\"1166013\"><СведПодтв ДатаОтпр=\"21.01.2025\" ВремяОтпр=\"10.00.00\"/></Документ>")) });
				// the user lets the program make the receipt for the tax office
				p.Answer = text => text.Contains("Сформировать квитанцию") ? DialogResult.Yes : DialogResult.OK;
				Assert.True(p.Engine.performAction("MAIL RECEIVE"), String.Join("\n", p.Dialogs));
				CourierDocument demand = AGenericDBRecord.get<CourierDocument>("DOC_INCOMING=@param1 AND DOC_GUID=@param2", true, guid);
				Assert.NotNull(demand);
				// The demand is unread and confirmed, with the receipt made on the user's Yes.
				Assert.Equal("UNREAD CONFIRMED", demand.extState);
				// found in "Требования 229-ФЗ" by the number of the tax office's document in the demands' filter panel
				var gui = (Courier.NET.GUI.CourierGUI)p.Engine.getGUI();
				var list = ((CourierNETMainForm)gui.getMainForm()).getDocList();
				gui.openFolderNode(new TreeNode("INCOMING_FZ229_UNREAD") { Tag = "INCOMING_FZ229_UNREAD" });
				TextBox number = (TextBox)((CourierNETMainForm)gui.getMainForm()).getDocFilterBox().Controls.Find("NumTrebEdit", true).Single();
				// The filter matches the demand's НомДок: "12" finds the one demand and "13" finds
				// none. The list is refreshed after each change.
				foreach (string n in new[] { "12", "13" })
				{
					number.Text = n;
					gui.refreshDocList();
					Assert.Equal(n == "12" ? 1 : 0, list.Items.Count);
				}
				// an unread message of the tax office is in "Непрочитанные" too
				gui.openFolderNode(new TreeNode("UNREAD_MESSAGES") { Tag = "UNREAD_MESSAGES" });
				Assert.Equal(1, list.Items.Count);
				Assert.True(p.Engine.performAction("MAIL SEND"), String.Join("\n", p.Dialogs));
				// the notice of receipt of the demand and the receipt (КвитПрием) go to the tax office
				var sent = p.Mailbox("7701@mail.local").Select(m => new MelveLin.network.mime.SharpMessage(new MemoryStream(File.ReadAllBytes(m))).Attachments[0].Name).ToList();
				Assert.Equal(2, sent.Count);
				Assert.All(sent, n => Assert.Contains("_10_", n));
			}
		}

		[Fact]
		public void IncomeStatementsOfTheTaxAgentAreImportedChecked()
		{
			using (var p = new ExchangeTests.ProgramWithMailServer())
			{
				string id = fileId("NO_NDFL2");
				string folder = importFolder(p, id + ".xml", file(id, "5.06", "<Документ КНД=\"1151078\" ДатаДок=\"20.01.2025\" НомСпр=\"1\" ОтчетГод=\"2024\" Признак=\"1\" НомКорр=\"00\" КодНО=\"7701\">" +
					"<СвНА ОКТМО=\"45382000\"><СвНАЮЛ НаимОрг=\"ООО Ромашка\" ИННЮЛ=\"7701234567\" КПП=\"770101001\"/></СвНА>" +
					"<ПолучДох ИННФЛ=\"770200000001\" Статус=\"1\"><ФИО Фамилия=\"Петров\" Имя=\"Петр\"/></ПолучДох></Документ>"));
				// «Печатная форма» on the import form hands the viewer the file: it asks for the file's КНД and version
				// (no template under the test runner)
				bool clicked = false, viewed = false;
				// The import form's link is clicked once. BeginInvoke posts the click so it runs
				// from the form's message loop after this callback returns, and only then is
				// viewed set.
				p.Fill = f =>
				{
					LinkLabel link = (f as DefaultImportDocForm)?.previewDocLabel;
					if (link == null || clicked)
						return;
					clicked = true;
					f.BeginInvoke((Action)(() => {
						// OnLinkClicked is protected, so it is invoked through reflection with the
						// link's first Link, as a real click would raise it.
						typeof(LinkLabel).GetMethod("OnLinkClicked", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
						viewed = true;
					}));
				};
				// While viewed is false, the window showing «Печатная форма» gets None, which
				// leaves the import form open for the posted click. After that every window gets
				// OK.
				p.Answer = text => text.Contains("Печатная форма") && !viewed ? DialogResult.None : DialogResult.OK;
				Assert.True(p.Engine.performAction("IMPORT NALOG534NDFL * * " + folder + " NO_*.xml"), String.Join("\n", p.Dialogs));
				// With no template found, the viewer names the КНД and version it asked for.
				Assert.Contains(p.Dialogs, d => d.Contains("КНД 1151078 версия 5.06"));
				CourierDocument doc = imported(id);
				Assert.Equal("CHECKED", doc.state);
				// The imported document's ИНННП header holds the INN of the tax agent's СвНАЮЛ.
				Assert.Equal("7701234567", doc.getHeader("ИНННП"));
			}
		}

		[Fact]
		public void IonRequestsOfFormats505To507AreMadeInTheirFormsAndChecked()
		{
			using (var p = new ExchangeTests.ProgramWithMailServer())
			{
				// The local organization gets the tax office code that the request forms read.
				p.Engine.LocalOrganization.setExtInfoProperty("КодНО", "7701");
				p.Fill = f =>
				{
					// Forms are recognised by a public taxAgency field through reflection. A form
					// without that field is left alone.
					var agency = f.GetType().GetField("taxAgency");
					if (agency == null)
						return;
					((Courier.NET.VisualComponents.ReferencePickerWithDropdown)agency.GetValue(f)).setValue("7701");
					// the first service of the list
					((ComboBox)f.GetType().GetField("requestType").GetValue(f)).SelectedIndex = 0;
				};
				// One request per format version, all created through the same action tag with the
				// КНД and version as arguments.
				foreach (string v in new[] { "5.05", "5.06", "5.07" })
					Assert.True(p.Engine.performAction("CREATE NALOGION534 1166101 " + v), v + ": " + String.Join("\n", p.Dialogs));
				// Ordered by DOC_ID, the requests come back in the order of the versions created.
				var ions = AGenericDBRecord.getAll<CourierDocument>("DOC_INCOMING=@param1", "DOC_ID", false).Where(d => d.docType == "NALOGION534");
				Assert.Equal(new[] { "5.05 CHECKED", "5.06 CHECKED", "5.07 CHECKED" }, ions.Select(d => d.version + " " + d.state).ToArray());

				// Документ -> Просмотр of the 5.07 request asks for xml/1166101_5.07.xsl beside the program (under the test runner,
				// the runner's folder, where it finds none): the one the build puts beside the program shows the request's content
				CourierDocument ion = ions.Last();
				p.Dialogs.Clear();
				// The dialogs are cleared first, so the assertion below sees only the VIEW call's
				// message.
				Assert.True(ion.getDocPlugin().performAction("VIEW"));
				Assert.Contains(p.Dialogs, d => d.Contains("КНД 1166101 версия 5.07"));
				// The test applies the template shipped with the build itself and checks that the
				// resulting HTML shows the request's INN.
				string html = MelveLin.GUI.GenericArmGUI.getInstance().createHtmlFile(ion.filename, ion.getFile(),
					File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "xml", "1166101_5.07.xsl")), false, true, "");
				Assert.Contains("ИННЮЛ=\"7701234567\"", File.ReadAllText(html));
			}
		}

		[Fact]
		public void StatementNoticeAndDocumentForADemandAreMadeInTheirFormsAndChecked()
		{
			using (var p = new ExchangeTests.ProgramWithMailServer())
			{
				p.Engine.LocalOrganization.setExtInfoProperty("КодНО", "7701");
				p.Fill = f =>
				{
					// Only a Doc534Form not yet closed with OK is filled, so the callback acts
					// once per form.
					if (!(f is CourierPluginNalogPFR.standard_plugins.nalog534.Doc534Form) || f.DialogResult == DialogResult.OK)
						return;
					// Each of these fields present on the form gets "15"; the others are not found
					// and are skipped. OK is then pressed through the form's own button, so its
					// checks run.
					foreach (string field in new[] { "courierLabeledEditDocNumNp", "NomUved", "NomGar", "NomDogGar", "NomTreb" })
						foreach (Control c in f.Controls.Find(field, true))
							c.Text = "15";
					f.Controls.Find("okButton", true).OfType<Button>().Single().PerformClick();
				};
				// Each entry holds the action tag's type, the expected КНД code, the file name
				// prefix and the attribute expected to hold "15". For instance, TCZAYAV534 must
				// give code 1151088, a name starting ON_ZVLRPOK and НомЗаяв="15".
				foreach (var made in new[] { new[] { "TCZAYAV534", "1151088", "ON_ZVLRPOK", "НомЗаяв" }, new[] { "FVBG534", "1114315", "VO_FVBG", "НомГар" },
					new[] { "UT229", "1165034", "ON_OPDOCNO", "НомТреб" } })
				{
					Assert.True(p.Engine.performAction("CREATE " + made[0]), made[0] + ": " + String.Join("\n", p.Dialogs));
					// The newest outgoing document of that type is the one just created.
					CourierDocument doc = AGenericDBRecord.getAll<CourierDocument>("DOC_INCOMING=@param1", "DOC_ID", false).Last(d => d.docType == made[0]);
					Assert.Equal(made[1] + " CHECKED", doc.Code + " " + doc.state);
					Assert.StartsWith(made[2] + "_7701_7701_7701234567770101001_", doc.filename);
					Assert.Contains(made[3] + "=\"15\"", Encoding.GetEncoding(1251).GetString(p.Engine.getFileStore().readFile(doc.Id, doc.filename)));
				}
			}
		}

		[Fact]
		public void DemandOfAnotherTaxpayerIsRefusedWithItsRejectionOnly()
		{
			using (var p = new ExchangeTests.ProgramWithMailServer())
			{
				string guid = Guid.NewGuid().ToString();
				// The file name and СвНП name another taxpayer, so the demand is not this
				// taxpayer's.
				string name = "ON_INFSOOB_7702000002770201001_7702000002770201001_7701_20250121_" + Guid.NewGuid().ToString("N").ToUpper();
				string xml = file(name, "5.02", "<Документ КНД=\"1184001\" ДатаДок=\"21.01.2025\">" +
					"<СвНП><НПЮЛ НаимОрг=\"ООО Лютик\" ИННЮЛ=\"7702000002\" КПП=\"770201001\"/></СвНП>" +
					"<СвОтпр><ОтпрНО КодНО=\"7701\" НаимНО=\"ИФНС России № 1\"/></СвОтпр>" +
					"<ДокНО КНД=\"1160001\" НомДок=\"14\" ДатаДок=\"20.01.2025\"><ИмяФайл>TR_TRTREB_7702000002770201001_7701_20250120_1</ИмяФайл></ДокНО></Документ>");
				string podtv = "PD_" + Guid.NewGuid().ToString("N");
				deliver(p, guid, "Документ", "10", "ДокументНО", "01", "документ", "01", name + ".xml", xml,
					new UniFormDocument { DocType = "подтверждениеДатыОтправки", DocTypeCode = "04", DocFileName = Guid.NewGuid().ToString("N") + ".bin", UseOriginalFileName = true,
						OriginalDocFileName = podtv + ".xml", DocContentType = "xml", DocContent = Encoding.GetEncoding(1251).GetBytes(file(podtv, "5.01",
						"<Документ КНД=\"1166013\"><СведПодтв ДатаОтпр=\"21.01.2025\" ВремяОтпр=\"10.00.00\"/></Документ>")) });
				Assert.True(p.Engine.performAction("MAIL RECEIVE"), String.Join("\n", p.Dialogs));
				CourierDocument demand = AGenericDBRecord.get<CourierDocument>("DOC_INCOMING=@param1 AND DOC_GUID=@param2", true, guid);
				// The demand is kept but marked rejected, while still unread.
				Assert.Equal("UNREAD REJECTED", demand.extState);
				// the notice of receipt and the rejection (10_05), no message of a critical error (07_01)
				var answers = AGenericDBRecord.getAll<CourierDocument>("DOC_INCOMING=@param1 AND DOC_STATE=@param2", "DOC_ID", false, "CRYPTED");
				Assert.Equal(new[] { "10_04", "10_05" }, answers.Select(d => d.Code).ToArray());
				Assert.StartsWith("UO_", answers[1].filename);
				// the notice of receipt goes to the tax office under its main document type, as the other notices
				Assert.True(p.Engine.performAction("MAIL SEND"), String.Join("\n", p.Dialogs));
				// The notice goes out under the subject "ФНС:1.0-" followed by the main document's
				// type, the same form deliver uses for incoming messages.
				Assert.Contains("ФНС:1.0-извещениеОПолучении-ИзвещениеДокументНП", p.Mailbox("7701@mail.local")
					.Select(m => new MelveLin.network.mime.SharpMessage(new MemoryStream(File.ReadAllBytes(m))).Subject));
			}
		}

		/// <summary>
		/// An answer of the tax office to a sent declaration (exchange 01, the given transaction),
		/// signed by it and encrypted for the taxpayer, put in the taxpayer's mailbox.
		/// </summary>
		static void reply(ExchangeTests.ProgramWithMailServer p, CourierDocument doc, string transaction, string code, string docType, string prefix, string documentXml)
		{
			// The answer's file name carries the given prefix and a new GUID, so several answers
			// in one test do not clash.
			string name = prefix + "_7701_7701_7701234567770101001_20250121_" + Guid.NewGuid().ToString("N");
			// Answers go into the declaration's flow, exchange code 01. The main document's type
			// code is 06 when the transaction code is 04 and 08 otherwise; for example, code 10
			// gives 08.
			deliver(p, doc.GUID, "Декларация", "01", transaction, code, docType, code == "04" ? "06" : "08", name + ".xml", file(name, "5.01", documentXml));
		}

		static void deliver(ExchangeTests.ProgramWithMailServer p, string guid, string exchange, string exchangeCode, string transaction, string code,
			string docType, string docTypeCode, string fileName, string xml, UniFormDocument extra = null)
		{
			// The container goes from the tax office's code to the taxpayer's abonent id. Its file
			// name joins both with the flow GUID, the exchange code and the transaction code.
			var container = new UniFormatContainer(new UniFormatAbonent("7701", "налоговыйОрган"), new UniFormatAbonent("2AA7701234567770101001", "абонент"),
				guid, exchange, transaction) { ExchangeTypeCode = exchangeCode, TransactionTypeCode = code, FormatVersion = "ФНС:1.0" };
			container.FileName = "FNS_7701_2AA7701234567770101001_" + guid + "_" + exchangeCode + "_" + code + "_00.zip";
			UniFormDocument answer = new UniFormDocument { DocType = docType, DocTypeCode = docTypeCode, DocFileName = Guid.NewGuid().ToString("N") + ".bin",
				UseOriginalFileName = true, OriginalDocFileName = fileName, DocContentType = "xml", DocContent = Encoding.GetEncoding(1251).GetBytes(xml) };
			SignedCms cms;
			// The main document is signed over its plain content with the tax office's
			// certificate, then compressed, then encrypted for the taxpayer's certificate. This
			// order leaves the signature over the uncompressed content.
			answer.appendSignature(CryptUtils.sign(answer.DocContent, p.TaxOfficeCert, out cms, true), "налоговыйОрган");
			answer.compress();
			answer.encrypt(new X509Certificate2Collection(p.OrgCert));
			container.addDocument(answer);
			if (extra != null)
			{
				// The extra document is only signed, as the operator; it is neither compressed nor
				// encrypted.
				extra.appendSignature(CryptUtils.sign(extra.DocContent, p.TaxOfficeCert, out cms, true), "спецоператор");
				container.addDocument(extra);
			}
			// The message goes from the tax office's address to the taxpayer's, with a subject of
			// "ФНС:1.0-" plus the document type and the container as its attachment.
			string eml = new SimpleSMTPMessage("7701@mail.local", "ИФНС").composeMessage("7701234567@mail.local", "ООО Ромашка", "ФНС:1.0-" + docType,
				container.FileName, container.createContainer(), new string[0]);
			string box = Path.Combine(p.MailData, "7701234567@mail.local");
			Directory.CreateDirectory(box);
			// The .eml lands in the taxpayer's mailbox folder. A millisecond timestamp plus the
			// transaction code names it, so answers delivered one after another get distinct
			// files.
			File.WriteAllText(Path.Combine(box, DateTime.Now.ToString("yyyyMMddHHmmssfff") + "-" + code + ".eml"), eml, Encoding.ASCII);
		}
			[Fact]
		public void CustomsUnionStatementIsImportedAndSignedByTwoAndBankGuaranteeNoticeImported()
		{
			using (var p = new ExchangeTests.ProgramWithMailServer())
			{
				string tc = fileId("ON_ZVLRPOK");
				string folder = importFolder(p, tc + ".xml", file(tc, "5.03", "<Документ КНД=\"1151088\" ДатаДок=\"20.01.2025\" КодНО=\"7701\">" + Payer +
					"<ЗаявВвоз НомЗаяв=\"15\" ДатаЗаяв=\"19.01.2025\"/></Документ>"));
				Assert.True(p.Engine.performAction("IMPORT TCZAYAV534 * * " + folder + " ON_*.xml"), String.Join("\n", p.Dialogs));
				CourierDocument doc = imported(tc);
				Assert.Equal("TCZAYAV534", doc.docType);
				Assert.Equal("CHECKED", doc.state);
				// The НомерНП header is filled from НомЗаяв of the imported statement.
				Assert.Equal("15", doc.getHeader("НомерНП"));
				// signed by the head (right 1), named its Подписант, then by the chief accountant (right 2): the checks of the
				// first signature do not run on the second
				foreach (var signer in new[] { new { FIO = "Иванов Иван", Rights = 1 }, new { FIO = "Петрова Анна", Rights = 2 } })
				{
					X509Certificate2 x = ExchangeTests.gostCert(signer.FIO);
					CourierCert c = new CourierCert { UserId = p.Engine.User.Id, Thumbprint = x.Thumbprint, OwnerFIO = signer.FIO, SignRights = signer.Rights,
						CertFile = x.RawData, StartDate = x.NotBefore, EndDate = x.NotAfter };
					c.insert();
					doc.getById(doc.Id);
					Assert.True(p.Engine.PluginsManager.getSignDocPlugin(doc).sign(c), String.Join("\n", p.Dialogs));
				}
				doc.getById(doc.Id);
				Assert.Equal("SIGNED", doc.state);
				// The second signing must not raise the message about the first signature.
				Assert.DoesNotContain(p.Dialogs, d => d.Contains("первой подписи"));

				string bg = fileId("VO_FVBG");
				folder = importFolder(p, bg + ".xml", file(bg, "5.01", "<Документ КНД=\"1114315\" ДатаДок=\"20.01.2025\" КодНО=\"7701\">" + Payer +
					"<СвГар НомУвед=\"7\" НомГар=\"БГ-101\" НомДогГар=\"Д-5\"/></Документ>"));
				Assert.True(p.Engine.performAction("IMPORT FVBG534 * * " + folder + " VO_*.xml"), String.Join("\n", p.Dialogs));
				doc = imported(bg);
				Assert.Equal("FVBG534", doc.docType);
				Assert.Equal("CHECKED", doc.state);
				// The НомГар header is filled from СвГар of the imported notice.
				Assert.Equal("БГ-101", doc.getHeader("НомГар"));
			}
		}

		[Fact]
		public void ImportOfAFileOfTheWrongFormatIsRefusedWithItsMessage()
		{
			using (var p = new ExchangeTests.ProgramWithMailServer())
			{
				string id = fileId("NO_NDS");
				// The file has a proper name, but its content is plain text, not XML.
				string folder = importFolder(p, id + ".xml", "Декларация НДС за 4 квартал");
				// the checker warns from its own thread through the main window, which is on screen
				Assert.NotEqual(IntPtr.Zero, GenericArmGUI.mainForm.Handle);
				// the user does not import a file with errors
				p.Answer = text => text.Contains("несмотря на ошибки") ? DialogResult.Cancel : DialogResult.OK;
				// Cancelling the prompt to import despite the errors makes the action return false
				// and import nothing.
				Assert.False(p.Engine.performAction("IMPORT NALOGXML534 * * " + folder + " NO_*.xml"));
				Assert.Null(imported(id));
				Assert.Contains(p.Dialogs, d => d.Contains("не является корректным XML"));
			}
		}

		[Fact]
		public void LetterWithAnAttachmentIsMadeInItsFormSignedEncryptedAndSent()
		{
			using (var p = new ExchangeTests.ProgramWithMailServer())
			{
				string att = Path.Combine(p.Dir, "act.pdf");
				File.WriteAllBytes(att, Encoding.ASCII.GetBytes("%PDF-1.4\n%%EOF\n"));
				p.Answer = text =>
				{
					// The letter form is filled only while its attachment list is empty, so
					// repeated calls do not add the attachment twice.
					var f = Application.OpenForms.OfType<CourierPluginNalogPFR.standard_plugins.nalog534.NPLetter534Form>().FirstOrDefault();
					if (f != null && f.attList.Items.Count == 0)
					{
						f.SubjectBox.Text = "Сверка расчетов";
						f.MsgTextBox.Text = "Просим провести сверку расчетов.";
						// as the "add attachment" button puts a chosen file in the list
						Type item = typeof(Courier.NET.standard_plugins.pfr.EditPfrMsgForm).GetNestedType("AttItem", System.Reflection.BindingFlags.NonPublic);
						object it = Activator.CreateInstance(item);
						item.GetField("FilePath").SetValue(it, att);
						f.attList.Items.Add(it);
					}
					return DialogResult.OK;
				};
				Assert.True(p.Engine.performAction("CREATE NALOGLetter"), String.Join("\n", p.Dialogs));
				// The letter is found by its generated name prefix, which carries the tax office
				// code and the taxpayer's INN and KPP.
				CourierDocument doc = AGenericDBRecord.get<CourierDocument>("DOC_FILENAME LIKE @param1", "IU_OBRNP_7701_7701234567770101001_%");
				Assert.Equal("NALOG534NPLETTER", doc.docType);
				Assert.Equal(p.TaxOffice.Id, doc.receiverAbnId);
				Assert.Contains(doc.getAttachments(), a => a.FileName == "act.pdf");
				Assert.Contains("act.pdf", Encoding.GetEncoding(1251).GetString(p.Engine.getFileStore().readFile(doc.Id, doc.filename)));

				DefaultDocumentPlugin type = (DefaultDocumentPlugin)p.Engine.PluginsManager.getDocPlugin(doc.docType);
				// a deleted attachment leaves the letter's list, written back as the XML it declares (windows-1251)
				type.setDocument(doc);
				// The attachment is deleted by its Id, passed as a string argument.
				Assert.True(type.performAction("DELETE_ATTACHMENT", doc.getAttachments().First(a => a.FileName == "act.pdf").Id.ToString()), String.Join("\n", p.Dialogs));
				var letter = new System.Xml.XmlDocument();
				// XmlDocument.Load from a stream reads the declared windows-1251 encoding, so the
				// Cyrillic subject can be found.
				letter.Load(new MemoryStream(p.Engine.getFileStore().readFile(doc.Id, doc.filename)));
				Assert.DoesNotContain("act.pdf", letter.OuterXml);
				Assert.Contains("Сверка расчетов", letter.OuterXml);
				// After the deletion the letter is reloaded before SIGN and before CRYPT, so each
				// action works on the stored state.
				foreach (string action in new[] { "SIGN", "CRYPT" })
				{
					doc.getById(doc.Id);
					type.setDocument(doc);
					Assert.True(type.performAction(action, ""), action + ": " + String.Join("\n", p.Dialogs));
				}
				Assert.True(p.Engine.performAction("MAIL SEND"), String.Join("\n", p.Dialogs));
				doc.getById(doc.Id);
				Assert.Equal("SENT", doc.state);
				Assert.Single(p.Mailbox("7701@mail.local"));
			}
		}

		[Fact]
		public void IonAndZivRequestsAreMadeInTheirForms()
		{
			using (var p = new ExchangeTests.ProgramWithMailServer())
			{
				p.Engine.LocalOrganization.setExtInfoProperty("КодНО", "7701");
				p.Answer = text =>
				{
					// Only the request form, if one is open, gets its tax office set; every window
					// is answered OK.
					var f = Application.OpenForms.OfType<CourierPluginNalogPFR.CreateInfoRequest5Form>().FirstOrDefault();
					if (f != null)
						f.taxAgency.setValue("7701");
					return DialogResult.OK;
				};
				Assert.True(p.Engine.performAction("CREATE IONALL"), String.Join("\n", p.Dialogs));
				CourierDocument ion = AGenericDBRecord.getAll<CourierDocument>("DOC_INCOMING=@param1", "DOC_ID", false).Single(d => d.docType == "NALOGION534");
				Assert.Equal(p.TaxOffice.Id, ion.receiverAbnId);
				Assert.Contains("7701234567", Encoding.GetEncoding(1251).GetString(p.Engine.getFileStore().readFile(ion.Id, ion.filename)));
				// the tax office's receipt of the request (06_04, квитанцияОПриеме) marks it accepted in the database
				string kv = "KV_ZAPR_7701_7701_7701234567770101001_20250121_" + Guid.NewGuid().ToString("N");
				// The receipt of the request is delivered into the request's own GUID flow with
				// exchange code 06.
				deliver(p, ion.GUID, "ИОН", "06", "ИзвещениеРезультатПриемаНО", "04", "квитанцияОПриеме", "05", kv + ".xml", file(kv, "5.01", "<Документ КНД=\"1166007\"/>"));
				Assert.True(p.Engine.performAction("MAIL RECEIVE"), String.Join("\n", p.Dialogs));
				Assert.Equal("ACCEPTED", AGenericDBRecord.getById<CourierDocument>(ion.Id).extState);

				Assert.True(p.Engine.performAction("CREATE ZIVALL"), String.Join("\n", p.Dialogs));
				CourierDocument ziv = AGenericDBRecord.getAll<CourierDocument>("DOC_INCOMING=@param1", "DOC_ID", false).Single(d => d.docType == "NALOG534ZIV");
				Assert.Equal(p.TaxOffice.Id, ziv.receiverAbnId);
				Assert.Equal("CHECKED", ziv.state);
				// The name is a fixed prefix, the current two-digit year and ".501".
				Assert.StartsWith("Z23456" + DateTime.Now.ToString("yy") + ".501", ziv.filename);
				// The ZIV request is stored in code page 866 as key:value lines.
				string request = Encoding.GetEncoding(866).GetString(p.Engine.getFileStore().readFile(ziv.Id, ziv.filename));
				Assert.Contains("ТипИнф:ЗАЯВИНФВЫПИС", request);
				Assert.Contains("НаимОтпрЮл:ООО Ромашка", request);
			}
		}
	
		[Fact]
		public void IonRequestIsEditedInItsFormCheckedAndViewed()
		{
			using (var p = new ExchangeTests.ProgramWithMailServer())
			{
				p.Engine.LocalOrganization.setExtInfoProperty("КодНО", "7701");
				// The region code goes into the organization's extended info alongside the tax
				// office code.
				p.Engine.LocalOrganization.setExtInfoProperty("ExtInfo/Address/RegionCode", "77");
				DateTime onDate = new DateTime(2026, 11, 20);
				string shown = null;
				// the request's form answered through its own OK button (the form's checks and description)
				p.Answer = text =>
				{
					var f = Application.OpenForms.OfType<CourierPluginNalogPFR.CreateInfoRequest5Form>().FirstOrDefault();
					if (f == null)
						return DialogResult.OK;
					// shown records what the form held on opening, before the new values are set.
					shown = f.taxAgency.getValue() + " " + f.startDate.Value.ToString("dd.MM.yyyy");
					f.taxAgency.setValue("7701");
					f.startDate.Value = onDate;
					f.Controls.Find("okButton", true).OfType<Button>().Single().PerformClick();
					return f.DialogResult == DialogResult.OK ? DialogResult.OK : DialogResult.Cancel;
				};
				Assert.True(p.Engine.performAction("CREATE IONALL"), String.Join("\n", p.Dialogs));
				CourierDocument ion = AGenericDBRecord.getAll<CourierDocument>("DOC_INCOMING=@param1", "DOC_ID", false).Single(d => d.docType == "NALOGION534");
				Assert.Equal("CHECKED", ion.state);

				DefaultDocumentPlugin type = (DefaultDocumentPlugin)p.Engine.PluginsManager.getDocPlugin(ion.docType);
				// Every action reloads the record and hands it to the plug-in first, so each step
				// sees the state left by the previous one.
				Func<string, bool> run = action => { ion.getById(ion.Id); type.setDocument(ion); return type.performAction(action, ""); };
				// The new date is set before EDIT. The form then opens with the values of the
				// first run, so shown becomes the first date and the stored request gets the new
				// one.
				onDate = new DateTime(2026, 12, 1);
				Assert.True(run("EDIT"), String.Join("\n", p.Dialogs));
				Assert.Equal("7701 20.11.2026", shown);
				ion.getById(ion.Id);
				Assert.Equal("Запрос по справке о состоянии расчетов на 01.12.2026", ion.description);
				Assert.Contains("НаДату=\"01.12.2026\"", Encoding.GetEncoding(1251).GetString(p.Engine.getFileStore().readFile(ion.Id, ion.filename)));
				// The edit leaves a history row of type EDIT.
				Assert.Contains(ion.getHistory(), h => (string)h.dbFields["DH_TYPE"] == "EDIT");

				Assert.True(run("CHECK"), String.Join("\n", p.Dialogs));
				Assert.Equal("CHECKED", ion.state);

				// VIEW looks for the template xml/<КНД>_<version>.xsl beside the program (under the test runner, the runner's
				// folder): the one shipped beside the program, with the same transform
				Assert.True(run("VIEW"));
				// The request created through IONALL is version 5.04, so VIEW names the 5.04
				// template.
				Assert.Contains(p.Dialogs, d => d.Contains("КНД 1166101 версия 5.04"));
				string html = MelveLin.GUI.GenericArmGUI.getInstance().createHtmlFile(ion.filename, ion.getFile(),
					File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "xml", "1166101_5.04.xsl")), false, true, "");
				Assert.Contains("НаДату: 01.12.2026", File.ReadAllText(html, Encoding.GetEncoding(1251)));

				// the taxpayer's document list (config/doclist.xml): the FNS state column; the demands' folder with its filter panel
				var gui = (Courier.NET.GUI.CourierGUI)p.Engine.getGUI();
				var main = (CourierNETMainForm)gui.getMainForm();
				gui.openFolderNode(new TreeNode("DRAFT") { Tag = "DRAFT" });
				// The first three columns of the draft row are the file name, the description and
				// the FNS state text.
				Assert.Equal(new[] { ion.filename, ion.description, "Прошел ФЛК" }, main.getDocList().Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(c => c.Text).Take(3));
				gui.openFolderNode(new TreeNode("INCOMING_FZ229_UNREAD") { Tag = "INCOMING_FZ229_UNREAD" });
				// The demands' folder puts the FZ229 demand filter panel first in the filter box.
				Assert.IsType<CourierPluginNalogPFR.standard_plugins.nalog534.ut229.FZ229TrebFilterPlugin>(main.getDocFilterBox().Controls[0]);

				// signed, it is viewed by its template too: the signatures go into its XML
				Assert.True(run("SIGN"), String.Join("\n", p.Dialogs));
				// The dialogs are cleared so this assertion sees only the second VIEW's message,
				// made after the signatures were added.
				p.Dialogs.Clear();
				Assert.True(run("VIEW"));
				Assert.Contains(p.Dialogs, d => d.Contains("КНД 1166101 версия 5.04"));
			}
		}
	}
}
