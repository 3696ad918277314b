/*
 * Splits an FSS РЛН file name on underscores into letter, registration number, year, month, day
 * and number within the day, and reads the schema version from the root element's version
 * attribute.
 */
using MelveLin.util;
using System;
using System.IO;
using System.Xml;

namespace CourierPluginNalogPFR.standard_plugins.fss
{
	public class FSSRLNFilenameParser
	{
		public string quarter;
		public string letter;
		public string year;
    public string month;
    public string day;
    public string regNumber;
		public string numberInADay;

		public FSSRLNFilenameParser(string fname)
		{
			var fileName = Path.GetFileName(fname);
			var name = Path.GetFileNameWithoutExtension(fileName);
			// Needs at least six parts, since fewer throw IndexOutOfRangeException; e.g.
			// "A_1_2_3_4_5.xml" fills all six fields.
			var words = name.Split('_');

			letter = words[0];
      regNumber = words[1];
      year = words[2];
      month = words[3];
      day = words[4];
      numberInADay = words[5];
		}

    public static string getVersion(byte[] content)
    {
      try
      {
        var xmlDoc = new XmlDocument();
        xmlDoc.Load(new MemoryStream(content));

        return getVersion(xmlDoc);
      }
      catch (Exception ex)
      {
        // A load or parse failure is logged and yields an empty version instead of an exception.
        RennefenLogger.warn("Не смогли определить схему формата РЛН. " + ex.Message);
        return "";
      }
    }

    public static string getVersion(XmlDocument xml)
    {
      return XmlUtil.getAttrValue(xml.DocumentElement, "version");
    }
  }
}
