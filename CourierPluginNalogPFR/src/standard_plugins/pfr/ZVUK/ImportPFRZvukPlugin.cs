using Courier.NET.engine;
using Courier.NET.standard_plugins.pfr;
using System;

namespace CourierPluginNalogPFR.standard_plugins.pfr.ZVUK
{
    /// <summary>
    /// ФС-П - Плагин импорта файла из ПФР версии ЗВУК
    /// </summary>
    [CourierDocPlugin]
    public class ImportPFRZvukPlugin : ImportPFRSvedPlugin
    {
        /// <summary>
        /// Sets the version label after base.init so the base value is overwritten.
        /// </summary>
        protected override void init()
        {
            base.init();
            version = "ЗВУК";
        }

        /// <summary>
        ///  Возвращает фильтр, с помощью которого производится разбор файла.
        /// </summary>
        /// <returns>Файл разбирается только фильтром, поэтому мы возвращаем один тип</returns>
        public override Type getFileParsingFilterType()
        {
            // Only the filter type is needed; the instance is created just to read that type.
            PFRParsingFilterPlugin plugin = new PFRZVUKParsingFilter();
            return plugin.GetType();
        }
    }
}
