/*
 * Document plugin for "ИнфОЖизнСобытии" documents that keeps all FSSEDODocPlugin behaviour and
 * only sets the code after the base initialisation.
 */
using Courier.NET.DB;
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.fss.GOST;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.LifeEvent
{
  [CourierDocPlugin]
  public class FSSEDOLifeEventDocPlugin : FSSEDODocPlugin
  {
    protected override void init()
    {
      base.init();
      code = "ИнфОЖизнСобытии";
    }
  }
}
