using System.Xml;
using Courier.NET.DB;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.util
{
    /// <summary>
    /// Входящее сообщение СЭДО, ссылающееся на исходный документ по idMessage (ответы на требования и
    /// заявления, отправленные с GUID = idMessage запроса СФР)
    /// </summary>
    public class FSSEDOIncomingWithIdMessageDocPlugin : FSSEDOIncomingDocExchangePlugin
    {
        protected override void init()
        {
            base.init();
            originalDocNeeded = true;
        }

        protected override string getOrigDocUUID(XmlDocument xmlBody)
        {
            return getValue(xmlBody, "idMessage", "");
        }
    }
}
