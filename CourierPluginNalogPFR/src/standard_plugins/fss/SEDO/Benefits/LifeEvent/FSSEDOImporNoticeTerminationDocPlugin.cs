/*
 * Import plugin for "ПрекОтпПоУходу" files with message type "104". It accepts every file in
 * customCheck and validates files with FSSEDOCheckNoticeTerminationDocPlugin. It rewrites each
 * file's bytes as compact windows-1251 XML before they go on.
 */
using System.Text;
using System.Xml;
using Courier.NET.DB;
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.fss.GOST;
using System.IO;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.LifeEvent
{
  [CourierDocPlugin]
  public class FSSEDOImporNoticeTerminationDocPlugin : ImportFSSEDODocPlugin
  {
    protected override void init()
    {
      base.init();

      docType = "ФССЭДО";
      code = "ПрекОтпПоУходу";
      messageType = "104";
    }

    protected override bool customCheck(string filename)
    {
      return true;
    }

    protected override DefaultCheckDocPlugin getCheckPlugin()
    {
      return new FSSEDOCheckNoticeTerminationDocPlugin();
    }

    /// <summary>
    /// Именно такое имя файла
    /// </summary>
    /// <returns></returns>
    public override string getFileDialogFilter()
    {
      // The subject name for type 104 is paired with noticeTerminationRequest_*.xml, and a second
      // entry allows any XML file.
      return FSSEDOReference.getSubjectFSS(messageType)
        + "|noticeTerminationRequest_*.xml|Все XML-файлы|*.xml";
    }
    /// <summary>
    /// Re-serialises the base file bytes: they are parsed as XML, insignificant whitespace is
    /// dropped, and the result is saved without indentation through a windows-1251 XmlTextWriter.
    /// Content that is not well-formed XML makes Load throw.
    /// </summary>
    protected override byte[] readFileContent(string filename)
    {
      var content = base.readFileContent(filename);
      var xmlTmp = new XmlDocument();
      xmlTmp.PreserveWhitespace = false;
      xmlTmp.Load(new MemoryStream(content));
      using (MemoryStream xmlStream = new MemoryStream())
      {
        using (XmlTextWriter tw = new XmlTextWriter(xmlStream, Encoding.GetEncoding("windows-1251")))
        {
          tw.Formatting = System.Xml.Formatting.None;
          xmlTmp.Save(tw);
          // The bytes are taken while the writer is still open, right after Save has written the
          // document.
          return xmlStream.ToArray();
        }
      }
    }
  }
}
