/*
 * Reuses the inherited payment status notice exchange handling for code 11010, which is set after
 * base initialization runs.
 */
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.PaymentStatusNotice
{
    [Courier.NET.engine.CourierDocPlugin]
    public class FSSEDOCompensationPaymentStatusNoticeEcpExchangeDocPlugin : FSSEDOPaymentStatusNoticeExchangeDocPlugin
    {
        protected override void init()
        {
            base.init();
            code = "11010";
        }
    }
}
