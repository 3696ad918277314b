/*
 * Imports the ЗВУК version of the PFR information file by reusing the inherited import logic,
 * setting its version and supplying a ЗВУК parsing filter type.
 */
using System;

using Courier.NET.engine;
using Courier.NET.standard_plugins.pfr;

namespace CourierPluginNalogPFR.standard_plugins.pfr
{
    /// <summary>
    /// Плагин импорта файла СВЕДЕНИЯ из ПФР версии ЗВУК.
    /// </summary>
    [CourierDocPlugin]
    public class ImportPfrZVUKPlugin : ImportPFRSvedPlugin
    {

        protected override void init()
        {
            // Base setup runs first, so the version assigned after it is the value left in place.
            base.init();

            this.version = "ЗВУК";
        }


        public override Type getFileParsingFilterType()
        {
            // An instance is built only to read its runtime type.
            return (new PFRZVUKParsingFilter()).GetType();
        }
    }

}
