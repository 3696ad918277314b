/*
 * Registers the NALOGALCO document type, which keeps all of Nalog23DocPlugin's behaviour and is
 * also found under the alias NALOGALCO534.
 */
using System.Collections.Generic;
using Courier.NET.engine;
using Courier.NET.DB;
using Courier.NET.standard_plugins.nalog;

namespace CourierPluginNalogPFR.standard_plugins.nalog
{
    [CourierDocPlugin]
    public class NalogAlcoDocPlugin : Nalog23DocPlugin
    {
        protected override void init()
        {
             docType = "NALOGALCO";            
        }

        public override List<string> getPluginAliasTypes()
        {
            return new List<string> { "NALOGALCO534" };
        }
    }
}
