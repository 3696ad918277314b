/*
 * Reuses the book viewer for the sales book; the only change is the document code set in init.
 */
using MelveLin.engine;
using Courier.NET.engine;
using MelveLin.util;

using CourierPluginNalogPFR.standard_plugins.nalog534;
using CourierPluginNalogPFR.standard_plugins.nalog534.Declaration;
using CourierPluginNalogPFR.standard_plugins;

namespace CourierPluginSverka.plugins
{
    //открытие файла из книги
    public class SverkaKnigaProdEditPlugin : SverkaKnigaEditDocPlugin
    {
        protected override void init()
        {
            docType = "Сверка";
            code = "КнигаПродаж";
        }        
    }
}
