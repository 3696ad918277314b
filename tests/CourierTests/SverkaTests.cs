using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Courier.NET;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.DB;
using MelveLin.GUI;
using Xunit;

namespace CourierTests
{
	/// <summary>
	/// Сверка (job 27) from the program's start: the engine and plug-ins as Main starts them, a new
	/// database, the taxpayer and its Сверка account; the jobs run through the action tags of
	/// config/actions.xml and the document plug-ins' performAction. Modal windows are answered by Dialogs.
	/// </summary>
	public class SverkaTests : IDisposable
	{
		static readonly string[] A = { "7701000001", "770101001" };
		static readonly string[] B = { "7702000002", "770201001" };
		private readonly string dir;
		private readonly CourierEngine engine;
		private CourierNETMainForm mainForm;

		public SverkaTests()
		{
			dir = Path.Combine(Path.GetTempPath(), "sverka_" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			CourierDBAdapter adapter = CourierDBConnFactory.getDBAdapter("SQLCE", "Data Source=" + Path.Combine(dir, "courier6.sdf"), "", "");
			engine = Program.createEngine(programDir());
			Program.openDatabase(engine, adapter);
			AGenericDBRecord.Adapter = adapter;
			engine.Filestore = new CourierFilestore(Path.Combine(dir, "filestore"));
			Program.startEngine(engine);
		}

		public void Dispose()
		{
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
			private readonly HashSet<Form> answered = new HashSet<Form>();
			private readonly Timer timer = new Timer() { Interval = 50 };

			public Dialogs(Func<Form, string, DialogResult> answer)
			{
				timer.Tick += (s, e) =>
				{
					foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
						if (f.Modal && f.Visible && answered.Add(f))
						{
							string text = texts(f);
							Seen.Add(text);
							DialogResult r = answer(f, text);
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
			engine.setLocalOrganization(account);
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

		// Job 27: the Сверка account is made from the taxpayer card; the taxpayer's user moves to it.
		[Fact]
		public void SverkaAccountIsCreatedFromTaxpayerCard()
		{
			CourierAbonent account = sverkaAccount("ООО Покупатель", B);
			Assert.NotNull(account);
			Assert.Equal("SV7702000002000000000", account.subjectIdentifier);
			Assert.Equal("ООО Покупатель", account.Name);
			Assert.Equal(8, account.getExtProperty("Пароль").Length);
			Assert.NotNull(AGenericDBRecord.get<CourierUser>("USER_ABN_ID=@param1 AND USER_LOGIN=@param2", account.Id, "admin" + B[0]));
		}
		// Job 27: a purchase book and a sales book are imported from files; each is stored with its totals.
		[Fact]
		public void PurchaseAndSalesBooksAreImported()
		{
			sverkaAccount("ООО Покупатель", B);
			CourierDocument purchases = importBook(purchaseBookOfB());
			CourierDocument sales = importBook(salesBookOfA());
			Assert.Equal("КнигаПокупок", purchases.Code);
			Assert.Equal("КнигаПродаж", sales.Code);
			Assert.Equal("2", purchases.getXmlDocHeader(purchases.getDocumentXmlNode(), "ВсегоСделок"));
			Assert.Equal("1800.00", purchases.getXmlDocHeader(purchases.getDocumentXmlNode(), "ВсегоСумма"));
			Assert.Equal("300.00", sales.getXmlDocHeader(sales.getDocumentXmlNode(), "ВсегоНДС"));
			Assert.Equal("2-2024", purchases.getXmlDocHeader(purchases.getDocumentXmlNode(), "Квартал"));
		}

		// Job 27: a book whose line is broken is refused with the parser's message (its line), nothing is stored.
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
	}
}
