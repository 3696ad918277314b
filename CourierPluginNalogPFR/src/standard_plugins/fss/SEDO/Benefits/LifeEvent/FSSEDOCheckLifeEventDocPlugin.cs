/*
 * Check plugin for "ИнфОЖизнСобытии" documents of type "ФССЭДО". Its init sets the type, code and
 * life-span code without calling the base init, and it reports format version "1.0" whatever XML
 * it is given.
 */
using System.Xml;
using Courier.NET.DB;
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.fss.GOST;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.LifeEvent
{
  [CourierDocPlugin]
  public class FSSEDOCheckLifeEventDocPlugin : CheckFSSDocPlugin
  {
    protected override void init()
    {
      docType = "ФССЭДО";
      code = "ИнфОЖизнСобытии";
      LifeSpanCode = "ИнфОЖизнСобытии";
    }

    protected override string getFSSFormatVersion(XmlDocument xmlDoc)
    {
      return "1.0";
    }
  }
}
