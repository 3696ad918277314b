/*
 * Each test gets a new database file in its own temporary folder, points the shared static state
 * (AGenericDBRecord.Adapter, CourierFilestore.Current and the DBHelper factory, connection string
 * and engine) at it, and checks documents, abonents, state updates, SQL Server style queries, the
 * DB users page and the filestore against it. Dispose clears that state and deletes the folder.
 * Because the state is static, the class sits in the "database" xUnit collection, whose tests run
 * one at a time rather than in parallel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Courier.NET.DB;
using MelveLin.DB;
using Xunit;

namespace CourierTests
{
	/// <summary>
	/// Document and abonent model on a new single-user database (CourierSQLCEDBAdapter over the SQLite stand-in)
	/// </summary>
	[Collection("database")]
	public class DBTests : IDisposable
	{
		/// <summary>
		/// xUnit makes a new instance for each test, and the Guid in "N" form (32 hex digits, no
		/// hyphens) gives each one its own folder, so no test sees another's rows or files.
		/// </summary>
		private readonly string dir;

		/// <summary>
		/// The schema must be created, and asserted, before the adapter is installed. DBHelper gets
		/// the same provider and connection string, so its queries and those of AGenericDBRecord
		/// read the same file.
		/// </summary>
		public DBTests()
		{
			dir = Path.Combine(Path.GetTempPath(), "courier_db_" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			CourierDBAdapter adapter = CourierDBConnFactory.getDBAdapter("SQLCE", "Data Source=" + Path.Combine(dir, "courier6.sdf"), "", "");
			Assert.True(CourierDBConnFactory.ensureSchema(adapter));
			AGenericDBRecord.Adapter = adapter;
			CourierFilestore.Current = new CourierFilestore(Path.Combine(dir, "files"));
			MelveLin.util.DBHelper.dbFactory = System.Data.SqlServerCe.SqlCeProviderFactory.Instance;
			MelveLin.util.DBHelper.ConnectionString = adapter.ConnectionString;
			MelveLin.util.DBHelper.DBEngine = null;
		}

		/// <summary>
		/// The statics are reset so nothing later reaches the deleted folder. An IOException from
		/// deleting is swallowed, so a file still held open does not fail the test.
		/// </summary>
		public void Dispose()
		{
			AGenericDBRecord.Adapter = null;
			CourierFilestore.Current = null;
			MelveLin.util.DBHelper.DBEngine = null;
			try { Directory.Delete(dir, true); } catch (IOException) { }
		}

		/// <summary>
		/// The abonent is inserted before it is returned, so its Id can serve at once as a sender
		/// or recipient id.
		/// </summary>
		private static CourierAbonent abonent(string name, string code, string type)
		{
			CourierAbonent a = new CourierAbonent { Name = name, code = code, type = type };
			a.insert();
			return a;
		}

		[Fact]
		public void DocumentWithAttachmentIsStoredAndReadBackWithStateAndHistory()
		{
			CourierAbonent org = abonent("ООО Ромашка", "7701000001", "НП");
			CourierAbonent ifns = abonent("ИФНС 77", "7701", "НО");

			CourierDocument doc = new CourierDocument();
			doc.init("NALOGXML534", "1151001", "5.04", "NO_NDS.xml", "Декларация НДС", org.Id, ifns.Id, DocState.CHECKED);
			// The id returned by insert names the document's filestore folder, so insert must come
			// before writeFile.
			int id = doc.insert();
			CourierFilestore.Current.writeFile(id, doc.filename, new byte[] { 1, 2, 3 });
			var xml = doc.generateXmlHeaders();
			doc.addXmlDocHeader(doc.getDocumentXmlNode(xml), "ИНННП", "7701000001");
			doc.insertDocContentXML(xml);
			int attId = doc.attachFile("опись.pdf", new byte[] { 9, 8 }, CourierAttachment.ATTACHMENT_TYPE_APPINDX, true);
			doc.addDocHistoryItem("INFO", "SIGN", "Документ подписан");
			// This sets both the state and the DOC_TRANSFER_DATE column, which is what makes
			// transferDate non-null after the read below.
			doc.updateDocStateWithDate(DocState.SENT, "DOC_TRANSFER_DATE");

			CourierDocument read = AGenericDBRecord.get<CourierDocument>("DOC_ID=@param1", id);
			Assert.Equal(DocState.SENT, read.state);
			// a document made on its own is the original of its chain; one made for another keeps that one
			Assert.Equal(id, read.relatedOriginalDocId);
			CourierDocument receipt = new CourierDocument { relatedOriginalDocId = id };
			receipt.init("NALOG534IN", "", "", "KV.xml", "", ifns.Id, org.Id, DocState.PROCESSED);
			Assert.Equal(id, AGenericDBRecord.getById<CourierDocument>(receipt.insert()).relatedOriginalDocId);
			Assert.Equal("NALOGXML534", read.docType);
			Assert.Equal("1151001", read.Code);
			Assert.NotNull(read.transferDate);
			Assert.True(read.hasAttachments);
			Assert.Equal("7701000001", read.getHeader("ИНННП"));
			Assert.Equal("ИФНС 77", read.recipient.Name);
			Assert.Equal(new byte[] { 1, 2, 3 }, read.getDocContent());
			List<CourierAttachment> atts = read.getAttachments();
			Assert.Single(atts);
			Assert.Equal(attId, atts[0].Id);
			Assert.Equal(new byte[] { 9, 8 }, atts[0].getFile());
			var history = read.getHistory();
			Assert.Single(history);
			Assert.Equal("SIGN", history[0].dbFields["DH_TYPE"]);
			// found by the folder query of outgoing documents with a joined header
			string q = GenericArmFolders.resolveVariables("SELECT * FROM ${V_OUT_DOCS} WHERE DOC_SENDER_ABN_ID=@param1");
			// The joined query is wrapped in a subselect aliased TT so the header column can be
			// filtered by its name; @param1 is the sender id and @param2 the header value.
			q = "SELECT * FROM (" + AGenericDBRecord.Adapter.joinDocHeadersToQuery(q, new[] { "ИНННП" }) + ") TT WHERE [ИНННП]=@param2";
			List<CourierDocument> found = AGenericDBRecord.select<CourierDocument>(q, org.Id, "7701000001");
			Assert.Single(found);
			Assert.Equal("7701000001", found[0].getDBField("ИНННП"));
		}

		[Fact]
		public void ExtStateIsNotLoweredByPriority()
		{
			CourierDocument doc = new CourierDocument();
			doc.init("ФСС", "ЭЛН", "", "a.xml", "", 1, 2, DocState.SENT);
			doc.insert();
			// ACCEPTED ranks 2, DELIVERED 1 and everything else 0. Once ACCEPTED is stored,
			// DELIVERED (1 < 2) is refused, and reloading by getById shows that ACCEPTED was kept.
			Func<string, int> prio = s => s == "ACCEPTED" ? 2 : s == "DELIVERED" ? 1 : 0;
			Assert.True(doc.updateExtStateByPriority("ACCEPTED", prio, true));
			Assert.False(doc.updateExtStateByPriority("DELIVERED", prio, true));
			Assert.True(doc.getById(doc.Id));
			Assert.Equal("ACCEPTED", doc.extState);
		}

		[Fact]
		public void SqlServerQueriesRunOnTheSingleUserDatabase()
		{
			CourierAbonent a = abonent("ИФНС 1", "0001", "НО");
			abonent("ИФНС 2", "0002", "НО");
			// MAX over an INT column comes back as Int32, as on SQL Server
			int? max = MelveLin.util.DBHelper.executeScalar<int?>("SELECT MAX(ABN_ID) FROM ABONENTS WHERE ABN_TYPE='НО' AND ABN_BLOCKED=0 and ABN_DELETED=0");
			Assert.True(max > a.Id);
			List<CourierAbonent> top = AGenericDBRecord.select<CourierAbonent>("SELECT TOP(1) * FROM ABONENTS ORDER BY ABN_ID DESC");
			Assert.Single(top);
			Assert.Equal("ИФНС 2", top[0].Name);
			CourierDocument d = new CourierDocument();
			d.init("T", "", "", "f.xml", "", a.Id, a.Id, DocState.DRAFT);
			d.insert();
			// getDate()-1 means one day before now, so the document just inserted counts as newer
			// and none as older. The abonents are not in DOCS, so the count is exactly 1.
			Assert.Equal(1, Convert.ToInt32(AGenericDBRecord.executeScalar("SELECT COUNT(*) FROM DOCS WHERE DOC_CREATE_DATE>(getDate()-1)")));
			Assert.Equal(0, Convert.ToInt32(AGenericDBRecord.executeScalar("SELECT COUNT(*) FROM DOCS WHERE DOC_CREATE_DATE<(getDate()-1)")));
			// the database wrapper's scalar: no value is null, a failing query is an error and not a zero
			GenericArmDatabase db = new GenericArmDatabase("SQLCE", AGenericDBRecord.Adapter.ConnectionString, "", "");
			Assert.Null(db.executeScalar<int?>("SELECT MAX(ABN_ID) FROM ABONENTS WHERE ABN_TYPE='ПФР'"));
			Assert.ThrowsAny<Exception>(() => db.executeScalar<int>("SELECT COUNT(*) FROM NO_SUCH_TABLE"));
		}

		[Fact]
		public void SqlUtilityQueriesRunOnTheProgramDatabase()
		{
			abonent("ИФНС 1", "0001", "НО");
			// the structure tree of SQLUtilForm: tables, then the columns of each from its first row
			var tables = MelveLin.util.DBHelper.executeQuery("SELECT * FROM INFORMATION_SCHEMA.TABLES ORDER BY TABLE_NAME");
			Assert.Contains(tables, t => t["TABLE_NAME"].ToString() == "ABONENTS" && t["TABLE_TYPE"].ToString().Contains("TABLE"));
			Assert.True(MelveLin.util.DBHelper.executeQuery("SELECT TOP(1) * FROM ABONENTS")[0].ContainsKey("ABN_NAME"));
			// the grid: the adapter's command and data adapter fill a table
			var adapter = AGenericDBRecord.Adapter;
			var select = adapter.getDbDataAdapter();
			select.SelectCommand = adapter.createCommand(adapter.getDBConnection(), "SELECT ABN_NAME FROM ABONENTS WHERE ABN_TYPE='НО'");
			var table = new System.Data.DataTable();
			// DbDataAdapter.Fill opens a closed connection itself and closes it afterwards, so the
			// test never opens it.
			select.Fill(table);
			Assert.Equal("ИФНС 1", table.Rows[0]["ABN_NAME"]);
		}

		/// <summary>
		/// Wraps GetDBUsersInfo so the test can read the page's result as text.
		/// </summary>
		private class UsersPage : DBUsersInfoPlugin
		{
			public string users() { return GetDBUsersInfo().ToString(); }
		}

		/// <summary>
		/// The DB users page (DBUSERS_INFO) on the database the program opened: its sp_helplogins lists the program's users
		/// </summary>
		[Fact]
		public void DbUsersPageListsTheProgramUsersWithTheirRoles()
		{
			Courier.NET.engine.CourierEngine engine = Courier.NET.Program.createEngine(StartTests.programDir());
			// The page reads the database the program opened, so the engine must open the shared
			// adapter before any users are added.
			Courier.NET.Program.openDatabase(engine, AGenericDBRecord.Adapter);
			CourierAbonent org = abonent("ООО Ромашка", "7701000001", "НП");
			AGenericDBRecord.executeNonQuery("INSERT INTO ROLES (ROLE_NAME) VALUES (@param1)", "Бухгалтер");
			// MAX(ROLE_ID) is taken as the id of the role just inserted.
			int role = Convert.ToInt32(AGenericDBRecord.executeScalar("SELECT MAX(ROLE_ID) FROM ROLES"));
			new CourierUser { login = "ivanov", name = "Иванов И.И.", abnId = org.Id, roleId = role }.insert();

			string html = new UsersPage().users();
			Assert.DoesNotContain("Ошибка", html);
			Assert.Contains("<b>ivanov</b>", html);
			Assert.Contains("<b>Имя:</b> Иванов И.И., <b>Роли</b>: Бухгалтер", html);
		}

		[Fact]
		public void FilestoreKeepsFilesInsideTheDocumentFolder()
		{
			CourierFilestore fs = new CourierFilestore(Path.Combine(dir, "fs"));
			// The name climbs two folders up, yet the assertion below expects the file in fs/5.
			// Only the file name is kept, so nothing is written outside document 5's folder.
			fs.writeFile(5, "..\\..\\evil.txt", new byte[] { 1 });
			Assert.True(File.Exists(Path.Combine(dir, "fs", "5", "evil.txt")));
			// With false, a missing file gives null; with true, it raises FileNotFoundException.
			Assert.Null(fs.readFile(5, "absent.txt", false));
			Assert.Throws<FileNotFoundException>(() => fs.readFile(5, "absent.txt", true));
		}
	}
}
