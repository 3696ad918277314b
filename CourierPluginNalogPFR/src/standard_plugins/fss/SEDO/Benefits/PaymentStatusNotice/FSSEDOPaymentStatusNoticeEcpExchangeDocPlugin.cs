/*
 * Registers the inherited payment status notice handling for code 11000. The code is set after
 * base initialization, so this value overrides any code set there.
 */
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.PaymentStatusNotice
{
    /// <summary>Обработка ответа "Уведомление о статусе выплаты" (msgType 11000).</summary>
    [Courier.NET.engine.CourierDocPlugin]
    public class FSSEDOPaymentStatusNoticeEcpExchangeDocPlugin : FSSEDOPaymentStatusNoticeExchangeDocPlugin
    {
        protected override void init()
        {
            base.init();
            code = "11000";
        }
    }
}
