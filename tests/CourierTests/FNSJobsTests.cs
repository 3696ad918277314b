using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Text;
using Courier.NET;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.DB;
using Xunit;

namespace CourierTests
{
	public class FNSJobsProbe
	{
		/// <summary>
		/// Answers the program's dialogs as a user pressing Enter would (OK), keeping their texts.
		/// </summary>
		class Answerer : IDisposable
		{
			public readonly List<string> Seen = new List<string>();
			readonly Timer timer = new Timer { Interval = 300 };

			public Answerer()
			{
				timer.Tick += (s, e) =>
				{
					foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList())
					{
						FieldInfo msg = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
						Seen.Add(f.Text + ": " + (msg != null ? msg.GetValue(f) : texts(f)));
						if (f.AcceptButton != null) f.AcceptButton.PerformClick();
						else f.DialogResult = DialogResult.OK;
					}
				};
				timer.Start();
			}

			static string texts(Control c) { return c.Text + " " + String.Join(" ", c.Controls.Cast<Control>().Select(texts)); }

			public void Dispose() { timer.Dispose(); }
		}

		static string programDir()
		{
			for (string d = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory); d != null; d = Path.GetDirectoryName(d))
				if (File.Exists(Path.Combine(d, "bin", "Courier.NET.exe"))) return Path.Combine(d, "bin");
			throw new DirectoryNotFoundException("bin");
		}

		[Fact]
		public void Probe()
		{
			string dir = Path.Combine(Path.GetTempPath(), "courier_fns_" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			CourierEngine engine = Program.createEngine(programDir());
			CourierDBAdapter adapter = CourierDBConnFactory.getDBAdapter("SQLCE", "Data Source=" + Path.Combine(dir, "courier6.sdf"), "", "");
			Program.openDatabase(engine, adapter);
			AGenericDBRecord.Adapter = adapter;
			engine.Filestore = new CourierFilestore(Path.Combine(dir, "filestore"));
			Program.startEngine(engine);
			CourierAbonent org = new CourierAbonent { type = "НП", local = true, Name = "ООО Ромашка", code = "7701000001" };
			org.insert();
			org.setExtInfoProperty("КПП", "770101001");
			org.setExtInfoProperty("КодНО", "7701");
			CourierAbonent no = new CourierAbonent { type = "НО", Name = "ИФНС России № 1", code = "7701", email = "7701@nalog" };
			no.insert();
			CourierUser user = new CourierUser { login = "admin", name = "Администратор", abnId = org.Id };
			user.insert();
			string login = "admin";
			Assert.True(engine.switchUserAccount(ref login, org.Id));
			CourierNETMainForm form = new CourierNETMainForm(engine, engine.getGUI());
			engine.getGUI().setMainForm(form);
			engine.getGUI().initMainForm(Program.ConfigDir);

			string name = "NO_NDS_7701_7701_7701000001770101001_20240210_" + Guid.NewGuid().ToString().ToUpper();
			string xml = "<?xml version=\"1.0\" encoding=\"windows-1251\"?><Файл ИдФайл=\"" + name + "\" ВерсПрог=\"1\" ВерсФорм=\"5.08\">" +
				"<Документ КНД=\"1151001\" ДатаДок=\"10.02.2024\" Период=\"21\" ОтчетГод=\"2024\" КодНО=\"7701\" НомКорр=\"0\" ПоМесту=\"214\">" +
				"<СвНП><НПЮЛ НаимОрг=\"ООО Ромашка\" ИННЮЛ=\"7701000001\" КПП=\"770101001\"/></СвНП>" +
				"<Подписант ПрПодп=\"1\"><ФИО Фамилия=\"Иванов\" Имя=\"Иван\"/></Подписант><НДС/></Документ></Файл>";
			string imp = Path.Combine(dir, "import");
			Directory.CreateDirectory(imp);
			File.WriteAllBytes(Path.Combine(imp, name + ".xml"), Encoding.GetEncoding(1251).GetBytes(xml));
			using (Answerer a = new Answerer())
			{
				bool ok = engine.performAction("IMPORT NALOGXML534 * * " + imp + " NO_*.xml");
				File.WriteAllText("/tmp/fnsprobe/seen.txt", String.Join("\n", a.Seen));
				Assert.True(ok);
			}
			CourierDocument doc = AGenericDBRecord.get<CourierDocument>("DOC_FILENAME LIKE @param1", name + "%");
			Assert.NotNull(doc);
			File.WriteAllText("/tmp/fnsprobe/doc.txt", doc.state + " " + doc.docType + " " + doc.receiverAbnId + " " + doc.getDocContentXML());
		}
	}
}
