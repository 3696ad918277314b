/*
 * Import plugin for "ИСЗЛ2010" data: after the base init it sets that version and returns
 * PFRIszl2010ParsingFilter, which accepts only reporting years after 2009.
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
    public class ImportPfrSvedISZL2010Plugin : ImportPFRSvedPlugin
    {
        protected override void init()
        {
            base.init();
            version = "ИСЗЛ2010";
        }
        public override System.Type getFileParsingFilterType()
        {
            PFRParsingFilterPlugin fpfp = new PFRIszl2010ParsingFilter();
            return fpfp.GetType();
        }

        /// <summary>
        /// The empty body skips whatever check the base class makes on the attachment type counts.
        /// </summary>
        protected override void checkAttTypes(Dictionary<string, int> types, string first) { }
            }

        }
