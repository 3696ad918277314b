/*
 * Check plugin for the same "ОтветНаПровВыплат" answer, registered under the "ФССЭДО" document
 * type with a fixed format version.
 */
using Courier.NET.engine;
using System.Xml;
using System.Windows.Forms;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.BenefitCheck
{
    [Courier.NET.engine.CourierDocPluginAttribute]
    public class FSSEDOCheckBenefitApproveAnswerPlugin : CheckFSSDocPlugin
    {
        protected override void init()
        {
            docType = "ФССЭДО";
            code = "ОтветНаПровВыплат";
            LifeSpanCode = "ОтветНаПровВыплат";
        }




        //определить версию формата xml-файла ФСС
        protected override string getFSSFormatVersion(XmlDocument xmlDoc)
        {
            // The XML content is not inspected; every file is treated as version 1.0.
            return "1.0";
        }
    }
}
