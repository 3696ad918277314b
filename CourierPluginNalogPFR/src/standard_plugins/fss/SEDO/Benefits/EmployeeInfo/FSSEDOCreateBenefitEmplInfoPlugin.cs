/*
 * Creation plugin for "ИнфОЗастрЛице" documents whose file name is built from a fresh dash-free
 * GUID, which is also stored on the document.
 */
using Courier.NET.DB;
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.EmployeeInfo
{
  [CourierDocPlugin]
  public class FSSEDOCreateBenefitEmplInfoPlugin : FSSEDOCreateDocPluginBase
  {
    protected override void init()
    {
      base.init();

      code = "ИнфОЗастрЛице";
    }

    protected override string generateFileName(CourierDocument document)
    {
      // Each call replaces the document's GUID, so the name and the stored GUID always match, e.g.
      // GUID X gives "insuredPerson_X.xml".
      document.GUID = TextUtils.getGUIDNoDashes();

      return "insuredPerson_" + document.GUID + ".xml";
    }
  }
}
