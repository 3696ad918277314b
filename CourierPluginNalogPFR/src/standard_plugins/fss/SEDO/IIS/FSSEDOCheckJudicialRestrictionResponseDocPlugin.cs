/*
 * Check plugin for incoming ФССЭДО documents with code ИнфОСудОгр. Its lifespan code is the same,
 * and it reports the FSS format version as 1.0 whatever the XML holds.
 */
using System.Security.Policy;
using System.Xml;
using MelveLin.util;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using Courier.NET.VisualComponents;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.IIS
{
    class FSSEDOCheckJudicialRestrictionResponseDocPlugin : CheckFSSDocPlugin
    {
        protected override void init()
        {
            docType = "ФССЭДО";
            code = "ИнфОСудОгр";
            LifeSpanCode = "ИнфОСудОгр";
        }

        protected override string getFSSFormatVersion(
            XmlDocument xmlDoc)
        {
            return @"1.0";
        }
    }
}
