/*
 * Import filter for РЛН files. parse fills the column headers from the file name through
 * FSSRLNFilenameParser, and the icon and dialog title identify the РЛН type.
 */
using System;
using System.IO;

namespace CourierPluginNalogPFR.standard_plugins.fss
{
	public class FSSRLNParsingPlugin : FSSParsingFilterPlugin
	{
    private string pathToFile = "";

    public override bool parse(string fullpath)
		{
      headers.Clear();

			fullPath = fullpath;
			pathToFile = fullpath;

			var fileName = Path.GetFileName(fullPath).ToUpper();
			// The parser runs before the extension check, so every selected name, XML or not, must
			// have six underscore parts.
			FSSRLNFilenameParser par = new FSSRLNFilenameParser(fullpath);

			if (!fileName.EndsWith(".XML"))
			{
				return true;
			}

			headers.Add("Рег.номер", par.regNumber);
      headers.Add("Период", par.quarter);
      headers.Add("Год", par.year);

			return true;
		}

		public override string getItemIconName()
		{
			return fullPath == null ? "" : "fss4.png";
		}

    public override string getFileDialogTitle()
    {
      return "Выберите файл фонда социального страхования: РЛН";
    }
  }
}
