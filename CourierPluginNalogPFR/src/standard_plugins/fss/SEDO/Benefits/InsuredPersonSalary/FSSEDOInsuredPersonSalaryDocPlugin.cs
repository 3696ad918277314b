/*
 * Document plugin for "ЗапросОЗарПлате" documents that keeps all FSSEDODocPlugin behaviour and
 * only sets the code after the base initialisation.
 */
using Courier.NET.DB;
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.fss.GOST;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.InsuredPersonSalary
{
  [CourierDocPlugin]
  public class FSSEDOInsuredPersonSalaryDocPlugin : FSSEDODocPlugin
  {
    protected override void init()
    {
      base.init();
      code = "ЗапросОЗарПлате";
    }
  }
}
