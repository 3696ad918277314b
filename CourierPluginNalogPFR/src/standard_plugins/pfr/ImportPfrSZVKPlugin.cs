/*
 * Imports SZV-K reports through the one-file import base class, setting the version to "СЗВ-К" and
 * choosing PFRSZVKParsingFilter as the parsing filter.
 */
using MelveLin.util;
using CourierPluginNalogPFR.standard_plugins.pfr.import;
using Newtonsoft.Json;
using System;
using System.Windows.Forms;

namespace CourierPluginNalogPFR.standard_plugins.pfr
{
    /// <summary>
    /// Общий класс для импорта ОДВ-1 и СЗВ-К
    /// </summary>
    [Courier.NET.engine.CourierDocPlugin]
    public class ImportPfrSZVKPlugin : ImportPFRSvedOneFilePlugin
    {
        protected override void init()
        {
            base.init();
            version = "СЗВ-К";
        }

        public override Type getFileParsingFilterType()
        {
            PFRParsingFilterPlugin pBase = new PFRSZVKParsingFilter();
            return pBase.GetType();
        }
    }
}
