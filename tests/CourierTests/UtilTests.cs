using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.OKVED;
using MelveLin.util;
using Xunit;

namespace CourierTests
{
	public class UtilTests
	{
		[Fact]
		public void OkvedRequestParserReadsNamespacedStatementAndItsAttachment()
		{
			string file = Path.GetTempFileName();
			File.WriteAllText(file,
				"<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
				"<s:statementPovedRequest xmlns:s=\"urn:fss:okved\">" +
				"<s:insurer><s:regNumFund>7701000001</s:regNumFund><s:inn>7701234567</s:inn></s:insurer>" +
				"<s:year>2024</s:year><s:codeOKVED2>62.01</s:codeOKVED2>" +
				"<s:note><s:noteFile><s:name>act</s:name><s:ext>pdf</s:ext><s:content>" + Convert.ToBase64String(new byte[] { 1, 2, 3 }) + "</s:content></s:noteFile></s:note>" +
				"</s:statementPovedRequest>", Encoding.UTF8);
			try
			{
				var p = new FSSEDOOKVEDRequestParser();
				p.parse(file);
				Assert.Equal("7701000001", p.RegNum);
				Assert.Equal("7701234567", p.INN);
				Assert.Equal("2024", p.Year);
				Assert.Equal("62.01", p.OKVED);
				Assert.Equal("act.pdf", p.Attachment.FileName);
				Assert.Equal(new byte[] { 1, 2, 3 }, p.Attachment.Content);
			}
			finally { File.Delete(file); }
		}

		[Fact]
		public void LegacyMnsReportBecomesPseudoXmlWithHeaderAttributes()
		{
			string mns = "ВерсФорм:5.02\r\nИдФайл:QNGC0000_0001\r\n@@@\r\nDnLic:1230\r\n===\r\n" +
				"ПризФОтч:1\r\nКНД:1151001\r\nВерФОтч:5.05\r\nПустой:\r\n===\r\nП000040003001:10\r\nП000040003005:20\r\nX:30\r\n###\r\n";
			byte[] xml = LegacyMNSFormatUtil.generatePseudoXmlForFormat3(Encoding.GetEncoding(866).GetBytes(mns));

			XmlDocument doc = XmlUtil.loadFromBytes(xml);
			XmlNode docNode = doc.SelectSingleNode("/Файл/Документ");
			Assert.Equal("5.05", XmlUtil.getAttrValue(doc.DocumentElement, "ВерсФорм"));
			Assert.Equal("1151001", XmlUtil.getAttrValue(docNode, "КНД"));
			// An empty requisite in a header block leaves no attribute behind.
			Assert.Equal("", XmlUtil.getAttrValue(docNode.SelectSingleNode("Блок_ПризФОтч"), "Пустой"));
			Assert.Equal("20", doc.SelectSingleNode("//Блок_П000040003001/Группа_П000040003001/П000040003005").InnerText);
			Assert.Equal("30", doc.SelectSingleNode("//Блок_П000040003001/X").InnerText);
		}

		[Fact]
		public void PrefixedNodesTakeDeclaredNamespaceAndSaveIn1251()
		{
			var xml = new XmlDocument();
			XmlElement root = XmlUtil.AppendNodeWithNamespace(xml, "ЭДПФР", "http://пф.рф/ЗПЭД");
			XmlUtil.addNameSpace(root, "УТ2", "http://пф.рф/УТ/2017-08-21");
			XmlElement zped = XmlUtil.AppendNode(root, "ЗПЭД");
			XmlElement inn = XmlUtil.AppendNode(zped, "УТ2:ИНН", "7701234567");
			Assert.Equal("http://пф.рф/ЗПЭД", zped.NamespaceURI);
			Assert.Equal("http://пф.рф/УТ/2017-08-21", inn.NamespaceURI);

			byte[] bytes = XmlUtil.saveIn1251(xml);
			Assert.Equal(Encoding.GetEncoding(1251).WebName, XmlUtil.getXmlEncodingFast(bytes).WebName);
			string text = Encoding.GetEncoding(1251).GetString(bytes);
			Assert.StartsWith("<?xml version=\"1.0\" encoding=\"windows-1251\"?>", text);
			Assert.Contains("<УТ2:ИНН>7701234567</УТ2:ИНН>", text);
			Assert.DoesNotContain("xmlns=\"\"", text);
		}

		[Fact]
		public void ZipKeepsCyrillicNamesAndUnpacksOnlyAskedFiles()
		{
			var files = new List<MemoryFile> {
				new MemoryFile("EDPFR_1_2_ЗПЭД_ОСП_3.xml", Encoding.UTF8.GetBytes("<a/>")),
				new MemoryFile("doc.xml", new byte[] { 5, 6 }) };
			byte[] zip = ZipUtils.zipToMemory(files, 9);

			Assert.Equal(new List<string> { "EDPFR_1_2_ЗПЭД_ОСП_3.xml", "doc.xml" }, ZipUtils.getTOC(zip));
			List<MemoryFile> one = ZipUtils.unzipToMemory(zip, new List<string> { "doc.xml" });
			Assert.Single(one);
			Assert.Equal(new byte[] { 5, 6 }, one[0].Content);
		}

		[Fact]
		public void WorkingDaysSkipWeekendsAndNewYearHolidays()
		{
			// Friday 27.12.2024 + 3 working days: 30.12, 31.12, then 9.01 after the holidays.
			Assert.Equal(new DateTime(2025, 1, 9), HolidaysReference.addWorkingDays(new DateTime(2024, 12, 27), 3));
			Assert.Equal("5 сообщений", TextUtils.verboseMsgNum(5));
			Assert.Equal("22 документа", TextUtils.verboseDocNum(22));
			Assert.Equal("11 файлов", TextUtils.verboseFileNum(11));
		}
	}
}
