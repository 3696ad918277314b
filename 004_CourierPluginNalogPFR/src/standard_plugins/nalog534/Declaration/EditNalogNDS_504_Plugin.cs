using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.Declaration
{
    /// <summary>
    /// Редактор декларации по НДС (КНД 1151001) формата 5.04; наследники отличаются версией формата.
    /// </summary>
    [CourierDocPlugin]
    public class EditNalogNDS_504_Plugin : EditFNSDocPlugin
    {
        protected override void init()
        {
            base.init();
            code = "1151001";
            version = "5.04";
        }
    }
}
