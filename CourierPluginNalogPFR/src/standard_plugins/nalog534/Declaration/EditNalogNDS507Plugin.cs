/*
 * Keeps EditNalogNDS_504_Plugin's behaviour and sets version "5.07" after base.init(), overriding
 * any value set there.
 */
using System.Xml.Schema;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.Declaration
{
    public class EditNalogNDS507Plugin : EditNalogNDS_504_Plugin
    {
        protected override void init()
        {
            base.init();
            version = "5.07";
        }
    }
}
