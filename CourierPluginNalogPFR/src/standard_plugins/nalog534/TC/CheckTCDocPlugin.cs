/*
 * Registers the format check for TCZAYAV534 documents. It reuses the inherited 534 XML check and
 * declares no alias document types.
 */
using System.Collections.Generic;

using CourierPluginNalogPFR.standard_plugins.nalog534.Declaration;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.TC
{
    [CourierDocPlugin]
    public class CheckTCDocPlugin : CheckNalogXmlDocPlugin534
    {
        protected override void init()
        {
            docType = "TCZAYAV534";
        }

        public override List<string> getPluginAliasTypes()
        {
            return new List<string>();
        }
    }
}
