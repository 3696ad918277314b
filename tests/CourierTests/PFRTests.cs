using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Courier.NET.DB;
using CourierPluginNalogPFR.standard_plugins.nalog534.ION;
using CourierPluginNalogPFR.standard_plugins.rosstat;
using MelveLin;
using MelveLin.DB;
using MelveLin.transport;
using Xunit;

namespace CourierTests
{
	/// <summary>
	/// PFR and Rosstat: recipients of a Rosstat respondent (territorial offices and the regions'
	/// single intake modules), Rosstat file names and the ION request file filter, on a new
	/// single-user database
	/// </summary>
	public class PFRTests : IDisposable
	{
		private readonly string dir;

		public PFRTests()
		{
			dir = Path.Combine(Path.GetTempPath(), "courier_pfr_" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			CourierDBAdapter adapter = CourierDBConnFactory.getDBAdapter("SQLCE", "Data Source=" + Path.Combine(dir, "courier6.sdf"), "", "");
			Assert.True(CourierDBConnFactory.ensureSchema(adapter));
			AGenericDBRecord.Adapter = adapter;
			CourierFilestore.Current = new CourierFilestore(Path.Combine(dir, "files"));
		}

		public void Dispose()
		{
			AGenericDBRecord.Adapter = null;
			CourierFilestore.Current = null;
			try { Directory.Delete(dir, true); } catch (IOException) { }
		}

		private static CourierAbonent abonent(string name, string code, string type)
		{
			CourierAbonent a = new CourierAbonent { Name = name, code = code, type = type };
			a.insert();
			return a;
		}

		private CourierAbonentRespondent respondent(string togs, string routesXml)
		{
			CourierAbonent org = new CourierAbonent { Name = "ООО Респондент", code = "12345678", type = "Респондент", local = true };
			org.insert();
			org.setExtInfoProperty("РосстатКодОГС", togs, true);
			if (routesXml != null)
				org.setExtInfoPropertyXml("МаршрутыПредставления", routesXml, true);
			return CourierAbonentRespondent.fromAbonent(org);
		}

		[Fact]
		public void LetterToTerritorialOfficeGoesToRegionsIntakeModule()
		{
			CourierAbonent togs = abonent("Мосстат, отдел 12", "45-12", "Росстат");
			CourierAbonent cemp = abonent("ЕМП Москвы", "45", "Росстат");
			CourierAbonent otherTogs = abonent("Петростат", "40-01", "Росстат");

			bool converted;
			CourierAbonent rcpt = CourierAbonentRespondent.fixCEMPContragent(togs, out converted);
			Assert.True(converted);
			Assert.Equal(cemp.Id, rcpt.Id);
			Assert.True(CourierAbonentRespondent.isCEMPMode("45-12"));

			// a region without its intake module keeps the office itself
			rcpt = CourierAbonentRespondent.fixCEMPContragent(otherTogs, out converted);
			Assert.False(converted);
			Assert.Equal(otherTogs.Id, rcpt.Id);
			Assert.False(CourierAbonentRespondent.isCEMPMode("40-01"));

			// the intake module is a recipient as it is
			rcpt = CourierAbonentRespondent.fixCEMPContragent(cemp, out converted);
			Assert.False(converted);
			Assert.Equal(cemp.Id, rcpt.Id);
		}

		[Fact]
		public void RecipientListHoldsActiveOfficesWithoutIntakeModules()
		{
			CourierAbonent togs = abonent("Мосстат, отдел 12", "45-12", "Росстат");
			abonent("ЕМП Москвы", "45", "Росстат");
			CourierAbonent closed = abonent("Мосстат, отдел 13", "45-13", "Росстат");
			closed.isDeleted = true;
			closed.update();
			abonent("ИФНС 7701", "7701", "НО");

			List<CourierAbonent> list = respondent("45-12", null).getAvailableContragentsNoCEMP();
			Assert.Single(list);
			Assert.Equal(togs.Id, list[0].Id);
		}

		[Fact]
		public void ReportRecipientOfficeIsFoundByOkpoInRoutes()
		{
			CourierAbonentRespondent r = respondent("45-12",
				"<Row><Column1>45-20</Column1><Column2>87654321</Column2></Row>");
			Assert.Equal("45-12", r.GetTOGSCode());
			// the organisation's own OKPO reports to its own office
			Assert.Equal("45-12", r.GetTOGSCodeByOKPO("12345678"));
			Assert.Equal("45-20", r.GetTOGSCodeByOKPO("87654321"));
			// no route: the user has to choose the office
			Assert.Equal("", r.GetTOGSCodeByOKPO("11111111"));
		}

		[Fact]
		public void RosstatReportFileNameGivesFormPeriodAndOkpo()
		{
			RSReportFilenameParser p = new RSReportFilenameParser("/tmp/0601013_1_2_12345678_2023_1__202401011200_abc.xml", false);
			Assert.Equal("0601013", p.OKUD);
			Assert.Equal("1", p.code);
			Assert.Equal("2", p.perNum);
			Assert.Equal("12345678", p.OKPO);
			Assert.Equal("2023", p.perYear);
			Assert.Equal("1", p.IDP);

			p = new RSReportFilenameParser("0601013_1_02_12345678_2023.xml", true);
			Assert.Equal("", p.IDP);
			Assert.Equal("2", p.perNum);
		}

		[Fact]
		public void WrongFormatRosstatFileIsRefusedWithItsMessage()
		{
			Exception ex = Assert.Throws<Exception>(() => new RSReportFilenameParser("отчет.xml", false));
			Assert.Contains("Некорректный формат имени файла", ex.Message);
			ex = Assert.Throws<Exception>(() => new RSFilenameParser("FNS_1_2_3_4_1.zip"));
			Assert.Contains("STAT", ex.Message);
		}

		[Fact]
		public void RosstatReceiptContainerNameGivesExchangeAndTransactionCodes()
		{
			RSFilenameParser p = new RSFilenameParser("STAT_45_12.12345678_0A1B2C_4_1.zip");
			Assert.Equal("45", p.SenderId);
			Assert.Equal("12.12345678", p.RecipientId);
			Assert.Equal("0A1B2C", p.Guid);
			Assert.Equal("4", p.ExchangeTypeCode);
			Assert.Equal("1", p.TransactionTypeCode);
		}

		private string ionFile(string knd)
		{
			string f = Path.Combine(dir, "ZAPROS_" + knd + ".xml");
			File.WriteAllText(f, "<?xml version=\"1.0\" encoding=\"windows-1251\"?>" +
				"<Файл ИдФайл=\"ZAPROS_1\" ВерсПрог=\"1\" ВерсФорм=\"5.04\"><Документ КНД=\"" + knd + "\" ДатаДок=\"05.04.2024\">" +
				"<СвНП><НПЮЛ НаимОрг=\"ООО Ромашка\" ИННЮЛ=\"7701000001\" КПП=\"770101001\"/></СвНП></Документ></Файл>",
				Encoding.GetEncoding(1251));
			return f;
		}

		[Fact]
		public void IonFilterTakesOnlyInformationRequests()
		{
			IONParsingFilterPlugin filter = new IONParsingFilterPlugin();
			Assert.True(filter.parse(ionFile("1166101")));
			Assert.True(filter.isContentSuitable());
			Assert.Equal("7701000001", filter.Headers["ИНН НП"]);
			Assert.Equal("05.04.2024", filter.Headers["Дата док."]);

			Assert.True(filter.parse(ionFile("1151001")));
			Assert.False(filter.isContentSuitable());
		}
	}
}
