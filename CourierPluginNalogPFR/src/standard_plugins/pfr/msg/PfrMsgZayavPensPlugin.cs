/*
 * Pension application variant of the макет plugin: raises the attachment limit to 10 MB and also
 * allows PDF scans.
 */
using Courier.NET.standard_plugins.pfr;

namespace CourierPluginNalogPFR.standard_plugins.pfr.msg
{
    public class PfrMsgZayavPensPlugin : PfrMsgMaketPlugin
    {
        protected override void init()
        {
            base.init();
            code = "ЗаявлениеНП";
            AttLimitMB = 10;
        }

        protected override string getAttFilter()
        {
            return "Сканы документов|*.jpg;*.jpeg;*.djvu;*.pdf";
        }

    }
}
