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

		public SverkaTests()
		{
			dir = Path.Combine(Path.GetTempPath(), "sverka_" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			CourierDBAdapter adapter = CourierDBConnFactory.getDBAdapter("SQLCE", "Data Source=" + Path.Combine(dir, "courier6.sdf"), "", "");
			engine = Program.createEngine(programDir());
			Program.startEngine(engine);
			Program.openDatabase(engine, adapter);
			AGenericDBRecord.Adapter = adapter;
			engine.Filestore = new CourierFilestore(Path.Combine(dir, "filestore"));
		}

		public void Dispose()
		{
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
			return account;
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
	}
}
