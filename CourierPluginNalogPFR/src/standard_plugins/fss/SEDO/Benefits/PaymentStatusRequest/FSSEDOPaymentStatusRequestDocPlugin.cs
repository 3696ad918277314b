/*
 * Keeps all FSSEDODocPlugin behaviour for ЗапросСтатВыпл and only sets the code after base
 * initialization.
 */
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.PaymentStatusRequest
{
    [CourierDocPlugin]
    public class FSSEDOPaymentStatusRequestDocPlugin : FSSEDODocPlugin
    {
        protected override void init() { base.init(); code = "ЗапросСтатВыпл"; }
    }
}
