/*
 * Configures a check plugin with a fixed document type, code and life-span code, and reports
 * format version 1.0 without reading the document.
 */
using System.Xml;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.OKVED {
    [CourierDocPlugin]
    public class FSSEDOCheckOKVEDReqDocPlugin : CheckFSSDocPlugin {
        protected override void init() {
            docType = "ФССЭДО";
            code = "ОКВЭД_Заяв";
            LifeSpanCode = "ОКВЭД_Заяв";
        }

        protected override string getFSSFormatVersion(XmlDocument xmlDoc) {
            return "1.0";
        }
    }
}
