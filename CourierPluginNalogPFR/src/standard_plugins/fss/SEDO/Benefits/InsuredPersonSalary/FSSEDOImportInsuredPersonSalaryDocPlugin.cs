/*
 * Import plugin for "ЗапросОЗарПлате" files with message type "320". It accepts every file in
 * customCheck, validates files with FSSEDOCheckInsuredPersonSalaryDocPlugin, and supplies the
 * open-file dialog filter.
 */
using Courier.NET.DB;
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.fss.GOST;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.InsuredPersonSalary
{
  [CourierDocPlugin]
  public class FSSEDOImportInsuredPersonSalaryDocPlugin : ImportFSSEDODocPlugin
  {
    protected override void init()
    {
      base.init();

      docType = "ФССЭДО";

      code = "ЗапросОЗарПлате";
      messageType = "320";
    }

    protected override bool customCheck(string filename)
    {
      return true;
    }

    protected override DefaultCheckDocPlugin getCheckPlugin()
    {
      return new FSSEDOCheckInsuredPersonSalaryDocPlugin();
    }

    public override string getFileDialogFilter()
    {
      // The filter follows the description|pattern format: the subject name for message type 320
      // is paired with insuredPersonSalaryRequest_*.xml, followed by a catch-all XML entry.
      return FSSEDOReference.getSubjectFSS(messageType)
        + "|insuredPersonSalaryRequest_*.xml|Все XML-файлы|*.xml";
    }
  }
}
