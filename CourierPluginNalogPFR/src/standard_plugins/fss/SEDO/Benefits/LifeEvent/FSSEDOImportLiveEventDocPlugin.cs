/*
 * Import plugin for "ИнфОЖизнСобытии" files with message type "109". It accepts every file in
 * customCheck, validates files with FSSEDOCheckLifeEventDocPlugin, and supplies the dialog filter.
 */
using Courier.NET.DB;
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.fss.GOST;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.LifeEvent
{
  [CourierDocPlugin]
  public class FSSEDOImportLiveEventDocPlugin : ImportFSSEDODocPlugin
  {
    protected override void init()
    {
      base.init();

      docType = "ФССЭДО";

      code = "ИнфОЖизнСобытии";
      messageType = "109";
    }

    protected override bool customCheck(string filename)
    {
      return true;
    }

    protected override DefaultCheckDocPlugin getCheckPlugin()
    {
      return new FSSEDOCheckLifeEventDocPlugin();
    }

    public override string getFileDialogFilter()
    {
      // The subject name for type 109 is paired with eventLife_*.xml, and a second entry allows
      // any XML file.
      return FSSEDOReference.getSubjectFSS(messageType)
        + "|eventLife_*.xml|Все XML-файлы|*.xml";
    }
  }
}
