using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Courier.NET.DB;
using Courier.NET.engine;
using CourierPluginSverka.documents;
using CourierPluginSverka.util;
using Xunit;

namespace CourierTests
{
	/// <summary>
	/// Сверка (job 27): purchase and sales books made here (NO_NDS.8 / NO_NDS.9 of format 5.08), parsed by the
	/// book parsers; extracts of both sides compared, books compared, a book with a broken line refused.
	/// </summary>
	public class SverkaTests : IDisposable
	{
		static readonly string[] A = { "7701000001", "770101001" };
		static readonly string[] B = { "7702000002", "770201001" };
		static readonly string[] C = { "7703000003", "770301001" };
		private readonly string dir;

		public SverkaTests()
		{
			dir = Path.Combine(Path.GetTempPath(), "sverka_" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
		}

		public void Dispose()
		{
			try { Directory.Delete(dir, true); } catch (IOException) { }
		}

		private static void setLocalOrganization(string name, string[] innKpp)
		{
			CourierAbonent org = new CourierAbonent { Name = name, code = innKpp[0], type = "СверкаКлиент" };
			org.setExtInfoProperty("КПП", innKpp[1], false);
			new CourierEngine().setLocalOrganization(org);
		}

		private static string party(string[] innKpp)
		{
			return innKpp.Length > 1 && innKpp[1] != "" ? "<СведЮЛ ИННЮЛ=\"" + innKpp[0] + "\" КПП=\"" + innKpp[1] + "\"/>" : "<СведИП ИННФЛ=\"" + innKpp[0] + "\"/>";
		}

		/// <summary>Line: invoice number, date, counterparty, VAT, sum with VAT, operation code</summary>
		private static object[] line(string num, string date, string[] ctr, decimal nds, decimal sum, string code = "01")
		{
			return new object[] { num, date, ctr, nds, sum, code };
		}

		private string writeBook(string name, bool purchase, params object[][] lines)
		{
			var c = System.Globalization.CultureInfo.InvariantCulture;
			StringBuilder sb = new StringBuilder("<?xml version=\"1.0\" encoding=\"windows-1251\"?>\r\n<Файл ИдФайл=\"" + name + "\" ВерсПрог=\"Тест\" ВерсФорм=\"5.08\">\r\n");
			sb.Append(purchase ? "<Документ Индекс=\"0000080\" НомКорр=\"0\">\r\n<КнигаПокуп>\r\n" : "<Документ Индекс=\"0000090\" НомКорр=\"0\">\r\n<КнигаПрод>\r\n");
			int n = 0;
			foreach (object[] l in lines)
			{
				decimal nds = (decimal)l[3], sum = (decimal)l[4];
				if (purchase)
					sb.AppendFormat(c, "<КнПокСтр НомерПор=\"{0}\" НомСчФПрод=\"{1}\" ДатаСчФПрод=\"{2}\" СтоимПокупВ=\"{3:0.00}\" СумНДСВыч=\"{4:0.00}\"><КодВидОпер>{5}</КодВидОпер><СвПрод>{6}</СвПрод></КнПокСтр>\r\n",
						++n, l[0], l[1], sum, nds, l[5], party((string[])l[2]));
				else
					sb.AppendFormat(c, "<КнПродСтр НомерПор=\"{0}\" НомСчФПрод=\"{1}\" ДатаСчФПрод=\"{2}\" СтоимПродСФ=\"{3:0.00}\" СтоимПродСФ20=\"{4:0.00}\" СумНДССФ20=\"{5:0.00}\"><КодВидОпер>{6}</КодВидОпер><СвПокуп>{7}</СвПокуп></КнПродСтр>\r\n",
						++n, l[0], l[1], sum, sum - nds, nds, l[5], party((string[])l[2]));
			}
			sb.Append(purchase ? "</КнигаПокуп>\r\n" : "</КнигаПрод>\r\n").Append("</Документ>\r\n</Файл>\r\n");
			string path = Path.Combine(dir, name);
			File.WriteAllBytes(path, Encoding.GetEncoding(1251).GetBytes(sb.ToString()));
			return path;
		}

		private string purchaseBookOfB()
		{
			return writeBook("NO_NDS.8_7702_7702_7702000002770201001_20240720_1.xml", true,
				line("101", "10.04.2024", A, 200m, 1200m), line("102", "15.05.2024", A, 100m, 600m), line("7", "20.05.2024", C, 50m, 300m));
		}

		private static VypiskaXmlDocument extract(KnigaSaxParser parser, string book, string[] ctr, DateTime? from, DateTime to, HashSet<string> codes = null)
		{
			string key = ctr[0] + "_" + ctr[1];
			using (Stream s = File.OpenRead(book))
				parser.parse(s, new HashSet<string> { key }, codes, from, to);
			VypiskaXmlDocument v = parser.vypiski[key];
			v.generateXml();
			return v;
		}

		[Fact]
		public void ExtractsOfBuyerAndVendorBooksMatch()
		{
			setLocalOrganization("ООО Покупатель", B);
			VypiskaXmlDocument buyers = extract(new KnigaPokupokSaxParser(), purchaseBookOfB(), A, new DateTime(2024, 4, 1), new DateTime(2024, 6, 30));

			setLocalOrganization("ООО Продавец", A);
			string sales = writeBook("NO_NDS.9_7701_7701_7701000001770101001_20240720_1.xml", false,
				line("101", "10.04.2024", B, 200m, 1200m), line("102", "15.05.2024", B, 100m, 600m), line("103", "01.06.2024", new[] { "500100732259", "" }, 20m, 120m));
			VypiskaXmlDocument vendors = extract(new KnigaProdazhSaxParser(), sales, B, new DateTime(2024, 4, 1), new DateTime(2024, 6, 30));

			Assert.Equal("Покупатель", buyers.Role);
			Assert.Equal("Продавец", vendors.Role);
			Assert.Equal(2, buyers.sdelkiList.Count);
			Assert.Equal(1800m, vendors.Sum);
			Assert.Equal(300m, vendors.SumNDS);
			Assert.Empty(new VypiskaComparer().compare(buyers, vendors));
		}

		[Fact]
		public void BookWithBrokenLineIsRefusedWithItsPosition()
		{
			setLocalOrganization("ООО Покупатель", B);
			string good = purchaseBookOfB();
			string broken = Path.Combine(dir, "NO_NDS.8_7702_7702_7702000002770201001_20240721_2.xml");
			File.WriteAllBytes(broken, Encoding.GetEncoding(1251).GetBytes(
				Encoding.GetEncoding(1251).GetString(File.ReadAllBytes(good)).Replace("НомерПор=\"2\" НомСчФПрод=\"102\"", "НомерПор=\"2\" НомСчФПрод=102\"")));
			using (Stream s = File.OpenRead(broken))
			{
				XmlException ex = Assert.Throws<XmlException>(() => new KnigaPokupokSaxParser().getDigest(s));
				Assert.Equal(6, ex.LineNumber);
			}
		}

		[Fact]
		public void ExtractComparisonReportsMissingInvoiceAndChangedSum()
		{
			setLocalOrganization("ООО Покупатель", B);
			VypiskaXmlDocument buyers = extract(new KnigaPokupokSaxParser(), purchaseBookOfB(), A, null, new DateTime(2024, 6, 30));
			setLocalOrganization("ООО Продавец", A);
			string sales = writeBook("NO_NDS.9_7701_7701_7701000001770101001_20240720_2.xml", false, line("102", "15.05.2024", B, 100m, 650m));
			VypiskaXmlDocument vendors = extract(new KnigaProdazhSaxParser(), sales, B, null, new DateTime(2024, 6, 30));

			List<string> diffs = new VypiskaComparer().compare(buyers, vendors);
			Assert.Contains(diffs, d => d.StartsWith("В выписке Продавца не обнаружен СФ 101 от 10.04.2024"));
			Assert.Contains(diffs, d => d.StartsWith("Расхождение значения 'Сумма': 600.00 против 650.00 в СФ 102"));
			Assert.Contains(diffs, d => d.StartsWith("Расхождение значения 'Общая сумма СФ': 1800.00 против 650.00"));
		}

		[Fact]
		public void PeriodAndOperationCodeFiltersLeaveOtherLinesOut()
		{
			setLocalOrganization("ООО Покупатель", B);
			string book = writeBook("NO_NDS.8_7702_7702_7702000002770201001_20240720_3.xml", true,
				line("101", "10.04.2024", A, 200m, 1200m), line("102", "15.05.2024", A, 100m, 600m, "02"), line("104", "31.05.2024", A, 10m, 60m));
			VypiskaXmlDocument may = extract(new KnigaPokupokSaxParser(), book, A, new DateTime(2024, 5, 1), new DateTime(2024, 5, 31));
			Assert.Equal(new[] { "102", "104" }, may.sdelkiList.Select(e => e.SFNum).ToArray());
			VypiskaXmlDocument code02 = extract(new KnigaPokupokSaxParser(), book, A, null, new DateTime(2024, 6, 30), new HashSet<string> { "02" });
			Assert.Equal(new[] { "102" }, code02.sdelkiList.Select(e => e.SFNum).ToArray());
		}

		[Fact]
		public void SalesBookVatAddsAllRatesAndQuartersAreCounted()
		{
			setLocalOrganization("ООО Продавец", A);
			string path = Path.Combine(dir, "NO_NDS.9_7701_7701_7701000001770101001_20240720_4.xml");
			File.WriteAllBytes(path, Encoding.GetEncoding(1251).GetBytes("<?xml version=\"1.0\" encoding=\"windows-1251\"?><Файл><Документ НомКорр=\"0\"><КнигаПрод>" +
				"<КнПродСтр НомСчФПрод=\"1\" ДатаСчФПрод=\"30.06.2024\" СтоимПродСФ=\"230.00\" СтоимПродСФ20=\"100.00\" СтоимПродСФ10=\"100.00\" СумНДССФ20=\"20.00\" СумНДССФ10=\"10.00\"><СвПокуп>" + party(B) + "</СвПокуп></КнПродСтр>" +
				"<КнПродСтр НомСчФПрод=\"2\" ДатаСчФПрод=\"01.07.2024\" СтоимПродСФ=\"110.00\" СтоимПродСФ10=\"100.00\" СумНДССФ10=\"10.00\"><СвПокуп>" + party(B) + "</СвПокуп></КнПродСтр>" +
				"</КнигаПрод></Документ></Файл>"));
			KnigaProdazhSaxParser p = new KnigaProdazhSaxParser();
			using (Stream s = File.OpenRead(path))
				p.parse(s);
			Assert.Equal(40m, p.TotalNDS);
			Assert.Equal(340m, p.TotalSum);
			KnigaDigestEntry b = p.contragentData[B[0] + "_" + B[1]];
			Assert.Equal(2, b.Count);
			Assert.Equal(new DateTime(2024, 7, 1), b.MaxDate);
			Assert.Equal(new[] { "2-2024", "3-2024" }, p.Quaters.Keys.OrderBy(k => k).ToArray());
		}

		[Fact]
		public void BookComparerFindsCounterpartyDifferencesAndIgnoresKopeckFractions()
		{
			setLocalOrganization("ООО Покупатель", B);
			KnigaPokupokSaxParser first = new KnigaPokupokSaxParser(), second = new KnigaPokupokSaxParser();
			using (Stream s = File.OpenRead(purchaseBookOfB()))
				first.parse(s);
			using (Stream s = File.OpenRead(writeBook("NO_NDS.8_7702_7702_7702000002770201001_20240722_5.xml", true,
				line("101", "10.04.2024", A, 200m, 1200m), line("102", "15.05.2024", A, 110m, 600m))))
				second.parse(s);
			KnigaComparer cmp = new KnigaComparer();
			List<string> diffs = cmp.compare(first, second);
			Assert.Equal(2, diffs.Count);
			Assert.StartsWith("Контрагент 7701000001 770101001: расхождение НДС 300.00 против 310.00", diffs[0]);
			Assert.StartsWith("Контрагент 7703000003 770301001 отсутствует в сравниваемой книге", diffs[1]);

			XmlDocument x = new XmlDocument();
			x.LoadXml("<a><b ВсегоСделок=\"3\" ВсегоКонтрагентов=\"2\" ВсегоСумма=\"2100.00\" ВсегоНДС=\"350.00\"/><c ВсегоСделок=\"3\" ВсегоКонтрагентов=\"2\" ВсегоСумма=\"2100.004\" ВсегоНДС=\"351.00\"/></a>");
			List<string> hdr = cmp.compareHeaders(x.DocumentElement.ChildNodes[0], x.DocumentElement.ChildNodes[1]);
			Assert.Equal(new[] { "Расхождение значения 'Общая сумма НДС': 350.00 против 351.00" }, hdr.ToArray());
		}
	}
}
