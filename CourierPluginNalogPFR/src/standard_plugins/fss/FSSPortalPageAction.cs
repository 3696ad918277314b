/*
 * Action that opens the FSS portal office page. It takes the FSSSite property from an abonent of
 * type ФСС that is neither deleted nor blocked, and appends the local organization's FSSRegNum as
 * the regnum query parameter.
 */
using System;
using Courier.NET;
using MelveLin.engine;
using MelveLin.GUI;
using Courier.NET.DB;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.fss
{
  [PluginAttribute]
  public class FSSPortalPageAction : IActionPluginExt
  {
    public bool execute(GenericArmEngine engine, String parameter)
    {
      return execute(engine as CourierEngine, parameter);
    }

    public bool execute(CourierEngine engine, String parameter)
    {
      CourierAbonent exists = AGenericDBRecord.get<CourierAbonent>("ABN_TYPE='ФСС' AND ABN_DELETED=0 AND ABN_BLOCKED=0");
      var portalUrl = exists.getExtProperty("FSSSite");
      ((GenericArmGUI)engine.getGUI()).openUrl(portalUrl + "/fss/office?regnum=" + engine.LocalOrganization.getExtProperty("FSSRegNum"));
      // Always reports success, and the action is available in every mode.
      return true;
    }

    public bool isAvailableInCurrentMode()
    {
      return true;
    }
  }
}
