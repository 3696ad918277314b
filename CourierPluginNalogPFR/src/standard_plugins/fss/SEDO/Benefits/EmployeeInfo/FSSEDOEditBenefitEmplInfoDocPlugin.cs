/*
 * Edit plugin for "ИнфОЗастрЛице" documents that sets only the code after the FSSEDOEditPlugin
 * initialisation.
 */
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.EmployeeInfo
{
  [CourierDocPlugin]
  public class FSSEDOEditBenefitEmplInfoDocPlugin : FSSEDOEditPlugin
  {
    protected override void init()
    {
      base.init();

      code = "ИнфОЗастрЛице";
    }
  }
}
