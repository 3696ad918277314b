/*
 * Import plugin for "ИСЗЛ2002" data: after the base init it sets that version and returns
 * PFRIszl2002ParsingFilter as the filter type.
 */
using System;
using System.Collections.Generic;
using Courier.NET.standard_plugins.pfr;
using Courier.NET.standard_plugins;
using CourierPluginNalogPFR.standard_plugins.pfr;
using Courier.NET.engine;
using Courier.NET.DB;

namespace CourierPluginNalogPFR.standard_plugins.pfr
{
    [CourierDocPlugin]
    public class ImportPfrSvedISZL2002Plugin : ImportPFRSvedPlugin
    {
        protected override void init()
        {
            base.init();
            version = "ИСЗЛ2002";
        }
        public override System.Type getFileParsingFilterType()
        {
            PFRParsingFilterPlugin fpfp = new PFRIszl2002ParsingFilter();
            return fpfp.GetType();
        }

        /// <summary>
        /// The empty body skips whatever check the base class makes on the attachment type counts.
        /// </summary>
        protected override void checkAttTypes(Dictionary<string, int> types, string first) { }
    }
}
