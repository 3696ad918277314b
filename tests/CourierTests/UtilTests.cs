/*
 * Tests helper code one piece at a time. It covers the FSS OKVED request parser, turning the
 * legacy MNS text format into pseudo-XML, period and working-day arithmetic, the background format
 * check, MIME attachment extraction, namespaced XML saved in 1251, in-memory zip, HTML page gluing
 * and Russian count words. Each test builds its input inline and deletes any temp files it writes
 * in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.OKVED;
using MelveLin.engine;
using MelveLin.mns;
using MelveLin.network;
using MelveLin.util;
using Xunit;

namespace CourierTests
{
	public class UtilTests
	{
		[Fact]
		public void OkvedRequestParserReadsNamespacedStatementAndItsAttachment()
		{
			// Every element uses the s prefix bound to urn:fss:okved, so the parser must resolve
			// names through that namespace.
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
				// The attachment name is name plus "." plus ext, and its content is the base64
				// text decoded.
				Assert.Equal("act.pdf", p.Attachment.FileName);
				Assert.Equal(new byte[] { 1, 2, 3 }, p.Attachment.Content);
			}
			finally { File.Delete(file); }
		}

		[Fact]
		public void LegacyMnsReportBecomesPseudoXmlWithHeaderAttributes()
		{
			// Code page 866 text: header lines, then "@@@", blocks split by "===", and "###" at
			// the end. The root ВерсФорм comes out as 5.05 from ВерФОтч in the header block, not
			// 5.02 from the first line.
			string mns = "ВерсФорм:5.02\r\nИдФайл:QNGC0000_0001\r\n@@@\r\nDnLic:1230\r\n===\r\n" +
				"ПризФОтч:1\r\nКНД:1151001\r\nВерФОтч:5.05\r\nПустой:\r\n===\r\nП000040003001:10\r\nП000040003005:20\r\nX:30\r\n###\r\n";
			byte[] xml = LegacyMNSFormatUtil.generatePseudoXmlForFormat3(Encoding.GetEncoding(866).GetBytes(mns));

			XmlDocument doc = XmlUtil.loadFromBytes(xml);
			XmlNode docNode = doc.SelectSingleNode("/Файл/Документ");
			Assert.Equal("5.05", XmlUtil.getAttrValue(doc.DocumentElement, "ВерсФорм"));
			Assert.Equal("1151001", XmlUtil.getAttrValue(docNode, "КНД"));
			// An empty requisite in a header block leaves no attribute behind.
			Assert.Null(docNode.SelectSingleNode("Блок_ПризФОтч").Attributes["Пустой"]);
			// П000040003001 opens Блок_П000040003001 with a Группа of the same code; П000040003005
			// goes inside that group, while X sits directly in the block.
			Assert.Equal("20", doc.SelectSingleNode("//Блок_П000040003001/Группа_П000040003001/П000040003005").InnerText);
			Assert.Equal("30", doc.SelectSingleNode("//Блок_П000040003001/X").InnerText);

			// A blank line at the end of a block is skipped.
			byte[] blank = LegacyMNSFormatUtil.generatePseudoXmlForFormat3(Encoding.GetEncoding(866).GetBytes(mns.Replace("X:30\r\n", "X:30\r\n\r\n")));
			Assert.Equal("30", XmlUtil.loadFromBytes(blank).SelectSingleNode("//Блок_П000040003001/X").InnerText);
		}

		// A monthly period code (01-12) ends on the last day of that month.
		[Fact]
		public void PeriodEndOfAMonthlyCodeIsTheMonthsLastDay()
		{
			// Code 03 of 2020 ends on 2020-03-31; the code is the month number.
			MNSXmlFileHeaderInfo hr = new MNSXmlFileHeaderInfo("XDesc") { PeriodCode = "03", PeriodYear = "2020" };
			Assert.Equal(new DateTime(2020, 3, 31), hr.PeriodEnd);
			// an alphanumeric code of another period type is named as not recognised
			Assert.Equal("Период не распознан (код A3)", com.rennefen.mns.formatchecker.util.MNSPeriodHelper.getReadablePeriod("A3", "99", "2020"));
		}

		// Checking a file that lies in the temp folder, its content given, leaves the file where it is.
		[Fact]
		public void FormatCheckOfAFileInTheTempFolderKeepsTheFile()
		{
			// A unique NO_NDS-style name directly in the temp folder, which is the case under
			// test.
			string file = Path.Combine(Path.GetTempPath(), "NO_NDS_7701_7701_7701234567770101001_" + Guid.NewGuid().ToString("N") + ".xml");
			byte[] content = Encoding.GetEncoding(1251).GetBytes("<?xml version=\"1.0\" encoding=\"windows-1251\"?><Файл ВерсФорм=\"5.08\"><Документ КНД=\"1151001\"/></Файл>");
			File.WriteAllBytes(file, content);
			try
			{
				MNSFileParser parser = new MNSFileParser(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "XDesc"));
				// The check finishes in the background, so the test polls CheckCompleted every 50
				// ms for up to 60 seconds.
				parser.checkXMLFile(file, content, "NO_NDS_1_151_001_05_08.xsd", true);
				DateTime until = DateTime.Now.AddSeconds(60);
				while (!parser.CheckCompleted && DateTime.Now < until)
					System.Threading.Thread.Sleep(50);
				Assert.True(parser.CheckCompleted);
				// The file must still hold exactly the bytes written before the check.
				Assert.Equal(content, File.ReadAllBytes(file));
			}
			finally { File.Delete(file); }
		}

		// A mail attachment written over a longer file of the same name in the temp folder keeps only its own bytes.
		[Fact]
		public void MailAttachmentReplacesALongerFileOfTheSameName()
		{
			string name = "att_" + Guid.NewGuid().ToString("N") + ".bin";
			string path = Path.Combine(GenericArmEngine.TempPath, name);
			// A 100-byte file is already there, so the six-byte attachment must replace it, not
			// overwrite only its first bytes.
			File.WriteAllBytes(path, new byte[100]);
			byte[] data = { 1, 2, 3, 4, 5, 6 };
			string mail = "From: a@example.com\r\nTo: b@example.com\r\nSubject: report\r\nMIME-Version: 1.0\r\n" +
				"Content-Type: application/octet-stream; name=\"" + name + "\"\r\nContent-Disposition: attachment; filename=\"" + name + "\"\r\n" +
				"Content-Transfer-Encoding: base64\r\n\r\n" + Convert.ToBase64String(data) + "\r\n";
			try
			{
				// The constructor parses the message and writes the attachment under AttName in
				// GenericArmEngine.TempPath.
				SimpleSingleAttachmentMessage msg = new SimpleSingleAttachmentMessage(Encoding.GetEncoding(1251).GetBytes(mail));
				Assert.Equal(name, msg.AttName);
				Assert.Equal(data, File.ReadAllBytes(path));
			}
			finally { File.Delete(path); }
		}

		[Fact]
		public void PrefixedNodesTakeDeclaredNamespaceAndSaveIn1251()
		{
			var xml = new XmlDocument();
			// The root carries a default namespace and the УТ2 prefix is declared on it; an
			// unprefixed child takes the default namespace, and a prefixed one takes the declared
			// URI.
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
			// No child gets an empty xmlns that would reset its namespace.
			Assert.DoesNotContain("xmlns=\"\"", text);
		}

		[Fact]
		public void ZipKeepsCyrillicNamesAndUnpacksOnlyAskedFiles()
		{
			var files = new List<MemoryFile> {
				new MemoryFile("EDPFR_1_2_ЗПЭД_ОСП_3.xml", Encoding.UTF8.GetBytes("<a/>")),
				new MemoryFile("doc.xml", new byte[] { 5, 6 }) };
			// Compression level 9; getTOC lists the entries in insertion order, with the Cyrillic
			// name unchanged.
			byte[] zip = ZipUtils.zipToMemory(files, 9);

			Assert.Equal(new List<string> { "EDPFR_1_2_ЗПЭД_ОСП_3.xml", "doc.xml" }, ZipUtils.getTOC(zip));
			// Only the entries named in the list are unpacked.
			List<MemoryFile> one = ZipUtils.unzipToMemory(zip, new List<string> { "doc.xml" });
			Assert.Single(one);
			Assert.Equal(new byte[] { 5, 6 }, one[0].Content);
		}

		// Gluing pages (the PFR report's view) reports each paragraph's progress as (total, done)
		[Fact]
		public void GluedPagesReportProgressAgainstTheTotal()
		{
			string main = Path.GetTempFileName(), part = Path.GetTempFileName(), res = Path.GetTempFileName();
			File.WriteAllText(main, "<html><body><p>1</p></body></html>");
			File.WriteAllText(part, "<html><body><p>" + new string('x', 200) + "</p><p>2</p></body></html>");
			var seen = new List<int[]>();
			// Output goes to res; each event passes (sender, total, done).
			ParReader pr = new ParReader(main, res);
			pr.ParHandler += (s, max, val) => seen.Add(new[] { max, val });
			// The glued page has two paragraphs and two events are expected, each with done
			// between 0 and total.
			pr.Glue(part);
			Assert.Equal(2, seen.Count);
			Assert.All(seen, mv => Assert.InRange(mv[1], 0, mv[0]));
		}

		[Fact]
		public void WorkingDaysSkipWeekendsAndNewYearHolidays()
		{
			// Friday 27.12.2024 + 3 working days: 30.12, 31.12, then 9.01 after the holidays.
			Assert.Equal(new DateTime(2025, 1, 9), HolidaysReference.addWorkingDays(new DateTime(2024, 12, 27), 3));
			// Russian count words: 5 takes the genitive plural, 22 the genitive singular, and 11
			// the plural although it ends in 1.
			Assert.Equal("5 сообщений", TextUtils.verboseMsgNum(5));
			Assert.Equal("22 документа", TextUtils.verboseDocNum(22));
			Assert.Equal("11 файлов", TextUtils.verboseFileNum(11));
		}
	}
}
