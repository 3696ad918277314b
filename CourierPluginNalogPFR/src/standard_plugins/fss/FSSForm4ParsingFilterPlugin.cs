/*
 * Import filter for Form 4 files. parse fills the three extra columns from the file name, and
 * isContentSuitable accepts only XML whose root element is F4REPORT. parse must run first, since
 * it sets the path that the content check reads.
 */
using MelveLin.util;
using System;
using System.Xml;
using System.IO;

namespace CourierPluginNalogPFR.standard_plugins.fss
{
	public class FSSForm4ParsingFilterPlugin : FSSParsingFilterPlugin
	{
    protected string pathToFile = "";

    public override bool parse(string fullpath)
		{
      // Cleared first so values from an earlier parse don't carry over; the keys match the column
      // names declared by the base filter.
      headers.Clear();

			fullPath = fullpath;
			pathToFile = fullpath;

			var fileName = Path.GetFileName(fullPath).ToUpper();
			FSSForm4FilenameParser par = new FSSForm4FilenameParser(fullpath);

			// Files without an .XML extension are still accepted, only without column values.
			if (!fileName.EndsWith(".XML"))
				return true;

      headers.Add("Рег.номер", par.regNumber);
      headers.Add("Период", par.quarter);
      headers.Add("Год", par.year);

      return true;
		}

		public override string getItemIconName()
		{
			return fullPath == null ? "" : "fss4.png";
		}
		
    public override string getOnlineHelpPage()
    {
        return "import_fss.htm";
    }

    public override bool isContentSuitable()
		{
      try
      {
        var xmlDoc = new XmlDocument();
        xmlDoc.Load(new MemoryStream(File.ReadAllBytes(pathToFile)));

        return xmlDoc.DocumentElement.Name.Equals("F4REPORT");
      }
      catch (Exception)
      {
        // A missing or empty path, unreadable file or malformed XML all count as unsuitable.
        return false;
      }
    }

    public override string getFileDialogTitle()
    {
      return "Выберите файл фонда социального страхования: Ф4";
    }
  }
}
