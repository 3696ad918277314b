/*
 * Edit plugins for NDS declaration format versions 5.12 and 5.11. Each keeps the
 * EditNalogNDS_504_Plugin behavior and changes only the version.
 */
namespace CourierPluginNalogPFR.standard_plugins.nalog534.Declaration
{
    public class EditNalogNDS512Plugin : EditNalogNDS_504_Plugin
    {
        protected override void init()
        {
            base.init();
            version = "5.12";
        }
    }

    public class EditNalogNDS511Plugin : EditNalogNDS_504_Plugin
    {
        protected override void init()
        {
            base.init();
            version = "5.11";
        }
    }
}
