/*
 * Loads an "ИнфОЗастрЛице" document of type "ФССЭДО" for message type "86" from an XML file; its
 * check plugin is FSSEDOCheckBenefitEmplInfoPlugin.
 */
using System;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.EmployeeInfo
{
    /// <summary>
    /// Плагина загружающего документ "ИнфОЗастрЛице" из xml сообщения СЭДО ФСС
    /// </summary>
    [CourierDocPlugin]
    public class FSSEDOImportBenefitEmplInfoPlugin : CourierPluginNalogPFR.standard_plugins.fss.SEDO.ImportFSSEDODocPlugin
    {

        protected override void init()
        {
            base.init();
            this.docType = "ФССЭДО";
            this.code = "ИнфОЗастрЛице";
            this.messageType = "86";
        }

        protected override bool customCheck(string filename)
        {
            // Every file name passes this extra check.
            return true;
        }

        protected override DefaultCheckDocPlugin getCheckPlugin()
        {
            return new FSSEDOCheckBenefitEmplInfoPlugin();
        }


        public override String getFileDialogFilter()
        {
            String myFNSRegionId = this.engine.LocalOrganization.code;

            // The filter pairs a description with a pattern, separated by "|": the subject text
            // for message type 86 with insuredPerson_*.xml, then all XML files with *.xml.
            return util.FSSEDOReference.getSubjectFSS(this.messageType) +
                "|insuredPerson_*.xml" +
                "|Все XML-файлы|*.xml";
        }
        
    }
}
