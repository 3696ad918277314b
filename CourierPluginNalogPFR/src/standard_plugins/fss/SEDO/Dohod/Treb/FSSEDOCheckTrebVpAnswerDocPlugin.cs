/*
 * Check plugin for the incoming document with code "ОтветНаТребПоВП": init sets its type, code and
 * lifespan code, and getFSSFormatVersion returns "1.0" without reading the XML.
 */
using System.Xml;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Dohod.Treb
{
    internal class FSSEDOCheckTrebVpAnswerDocPlugin : CheckFSSDocPlugin
    {
        #region Override methods
        protected override void init()
        {
            docType = "ФССЭДО";
            code = "ОтветНаТребПоВП";
            LifeSpanCode = "ОтветНаТребПоВП";
        }

        protected override string getFSSFormatVersion(XmlDocument xmlDoc)
        {
            return "1.0";
        }

        #endregion
    }
}
