/*
 * Imports one PFR payment-clarification file: its description comes from parsing the first
 * attached file, the main document string is that file reloaded as XML and written out in code
 * page 1251, and the stored content is its raw bytes.
 */
using System;
using System.IO;
using System.Text;
using MelveLin.pfr;
using System.Xml;
using MelveLin.util;

namespace CourierPluginNalogPFR 
{
	public class ImportUtochPlatDocPlugin : Courier.NET.standard_plugins.pfr.ImportPFRDocPlugin 
	{
		protected override void init() 
		{
			base.init();
			docType = "УточнениеПлатежей";
			isMainFileDescription = false;
		}

		public override bool isMultiFile() 
		{
			return false;
		}

		protected override void parseInputFiles(String[] attnames) 
		{
			description = generateDescription(null);
		}

		protected override String generateDescription(String firstDocType) 
		{
			PFRFileParser parser = new PFRFileParser(attnames[0], null);
			// Trim only strips the ends, so when all three parts are empty the result is "" and no
			// period suffix is appended.
			String repInfo = (parser.reportingPeriodCode + " " + parser.reportingQuarter + " " + parser.reportingYear).Trim();
			return parser.Description + (String.IsNullOrEmpty(repInfo) ? "" : (" за " + repInfo));
		}

		protected override String getMainDocString() 
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(attnames[0]);
			// Loading and writing the XML out again yields the text in code page 1251.
			return XmlUtil.getXmlString(doc, Encoding.GetEncoding(1251));
		}

		protected override Byte[] getMainDocContent() 
		{
			return File.ReadAllBytes(attnames[0]);
		}

		protected override String generateInternalFileName(String filename) 
		{
			// Drops the directory part so only the bare file name is kept.
			return Path.GetFileName( filename );
		}
	}
}
