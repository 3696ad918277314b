/*
 * Validates ОтветНаУточнСвед documents of type ФССЭДО, using the same code for its life span and
 * always reporting format version 1.0.
 */
using System.Xml;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.NoticeRequest
{
    [CourierDocPlugin]
    public class FSSEDOCheckNoticeResponseDocPlugin : CheckFSSDocPlugin
    {
        protected override void init() { docType = "ФССЭДО"; code = "ОтветНаУточнСвед"; LifeSpanCode = "ОтветНаУточнСвед"; }
        protected override string getFSSFormatVersion(XmlDocument xmlDoc) { return "1.0"; }
    }
}
