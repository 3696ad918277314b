/*
 * Base import filter shared by the FSS file filters. It accepts any content, declares the
 * registration number, period and year columns, strikes out files already imported, and previews a
 * file as XML or as plain text.
 */
using System;
using System.Xml;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Courier.NET.engine;
using MelveLin.util;
using Courier.NET.DB;


namespace CourierPluginNalogPFR.standard_plugins.fss
{
	public class FSSParsingFilterPlugin : DefaultFileParsingFilter
	{
    public override string getOnlineHelpPage()
    {
      return "import_fss.htm";
    }

    public override bool isContentSuitable()
		{
      return true;
		}

    public override Font getItemFont()
    {
      if (!strikeoutAlreadyImported) return null;
      if (fullPath == null) return null;

      var lower = Path.GetFileName(fullPath).ToLower();
      try
      {
        // Counts non-purged documents sent by the local organization with the same lowercased file
        // name; a count above zero selects the strikeout font.
        int n = DBHelper.executeScalar<int>
          (
            "select count(*) from DOCS where DOC_FILENAME=@param1 and DOC_PURGED=CAST(0 as bit) AND DOC_SENDER_ABN_ID=@param2",
            new object[] { lower, CourierEngine.Instance.LocalOrganization.Id }
          );
        return n == 0 ? null : strikeoutFont;
      }
      catch (Exception)
      {
        // If the query fails, the italic form of the strikeout font is returned instead.
        return new Font(strikeoutFont, FontStyle.Italic);
      }
    }

    public override string[] getExtraColumnNames()
    {
      return new[] { "Рег.номер", "Период", "Год" };
    }

    public override string getFilePreview()
    {
      try
      {
        var xmlDoc = new XmlDocument();
        xmlDoc.Load(fullPath);
        return xmlDoc.OuterXml;
      }
      catch
      {
        // Content that isn't well-formed XML is shown as Windows-1251 text through
        // readTextWithLimit with a limit of 32768.
        var enc = Encoding.GetEncoding(1251);
        return readTextWithLimit(fullPath, enc, 32768);
      }
    }
  }
}
