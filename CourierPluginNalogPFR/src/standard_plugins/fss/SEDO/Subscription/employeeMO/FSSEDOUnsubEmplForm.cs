using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Subscription.employeeMO
{
    /// <summary>
    /// Отказ от подписки работников на уведомления об изменении статуса их ЭЛН в МО (сообщение 4)
    /// </summary>
    [CourierDocForm]
    public class FSSEDOUnsubEmplForm : FSSEDOSubEmplForm
    {
        protected override string MessageType { get { return "4"; } }
        protected override string RootName { get { return "unsubscribeRecipientRequest"; } }

        public FSSEDOUnsubEmplForm()
        {
            DocCode = "ОтписЗастрМО";
            Text = "Отказ от подписки работников на уведомления об изменении статуса ЭЛН в МО";
        }
    }
}
