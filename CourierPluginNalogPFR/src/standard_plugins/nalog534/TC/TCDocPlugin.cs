/*
 * Basic FNS document plugin for the TCZAYAV534 type that the TC import and signing plugins also
 * use.
 */
namespace CourierPluginNalogPFR.standard_plugins.nalog534.TC
{
    using Courier.NET.engine;
    using CourierPluginNalogPFR.standard_plugins.nalog;

    [CourierDocPlugin]
    public class TCDocPlugin : BasicFNSDocPlugin
    {
        protected override void init()
        {
            base.init();
            base.docType = "TCZAYAV534";
        }
    }
}
