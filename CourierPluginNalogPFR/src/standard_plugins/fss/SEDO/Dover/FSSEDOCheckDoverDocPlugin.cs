/*
 * Configures a CheckFSSDocPlugin subclass for document type ФССЭДО, with both code and
 * LifeSpanCode set to МЧД, an empty xsdName and the extra schema path ../../, and it reports
 * format version 1.0 whatever XML is passed.
 */
using System.Xml;

using MelveLin.util;
using Courier.NET.engine;
using Courier.NET.DB;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Dover
{
    [Courier.NET.engine.CourierDocPlugin]
    public class FSSEDOCheckDoverDocPlugin : CheckFSSDocPlugin
    {
        protected override void init()
        {
            docType = "ФССЭДО";
            code = "МЧД";
            xsdName = "";
            additionalSchemas.Add("../../");
            LifeSpanCode = "МЧД";
        }

        protected override string getFSSFormatVersion(XmlDocument xmlDoc)
        {
            return "1.0";
        }

    }
}
