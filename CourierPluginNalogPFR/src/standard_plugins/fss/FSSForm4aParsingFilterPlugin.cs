/*
 * Form 4a variant of the Form 4 filter: it reuses parse and the icon, and accepts content only
 * when the XML root element is exactly F4AREPORT. Any load error means the file is not suitable.
 */
using MelveLin.util;
using System;
using System.Xml;
using System.IO;

namespace CourierPluginNalogPFR.standard_plugins.fss
{
	public class FSSForm4aParsingFilterPlugin : FSSForm4ParsingFilterPlugin
    {
		public override bool isContentSuitable()
		{
      try
      {
        var xmlDoc = new XmlDocument();
        xmlDoc.Load(new MemoryStream(File.ReadAllBytes(pathToFile)));

        return xmlDoc.DocumentElement.Name.Equals("F4AREPORT");
      }
      catch (Exception)
      {
        return false;
      }
    }

    public override string getFileDialogTitle()
    {
      return "Выберите файл фонда социального страхования: Ф4а";
    }
  }
}
