/*
 * Handles incoming notices of ELN status changes (code 5), which need no matching original request
 * and are linked through the body's uuid. Processing shows the user one message that lists every
 * eln entry with its number, SNILS and state text taken from FSSEDOReference. Entries with state
 * code 030 or 060 are repeated in a second list, together with advice to fetch them from the
 * server.
 */
using System.Text;
using Courier.NET.engine;
using MelveLin.util;
using System.Xml;
using Courier.NET.DB;
using ICSharpCode.SharpZipLib.Zip;
using MelveLin.GUI;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.Subscription.insurerMO;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Subscription.employeeMO
{
    /// <summary>
    /// Уведомление об изменении статуса ЭЛН работников страхователя
    /// </summary>
    public class FSSEDOExchangeSubEmplElnDocPlugin : FSSEDOIncomingDocExchangePlugin
    {
        protected override void init()
        {
            base.init();
            code = "5"; // вид документа - Регистр документов ЭЛН
            originalDocNeeded = false; //eln в запросе нет, чтобы было с чем сопоставлять
        }

        // Вызывается после разбора "белого" конверта, внутренние документы пакета (не ArcMessageRequest), проверены ЭП
        // любые документы пакета допускаются - требуется только один из них, основной по коду вида документа,
        // с которым можно связывать пакет
        protected override void processMessageXml(XmlDocument xmlBody)
        {
            XmlNodeList allElnNodes = xmlBody.GetElementsByTagName("eln", "*");
            StringBuilder docText = new StringBuilder();
            StringBuilder closedElnCodeNodes = new StringBuilder();
            foreach (XmlNode elnNode in allElnNodes)
            {
                // A missing lnCode, snils or lnState subnode becomes an empty string, so a partial
                // entry still produces a line instead of throwing.
                var elnCode = XmlUtil.getFirstSubnodeByTagLocalName(elnNode, "lnCode")?.InnerText ?? "";
                var snils = XmlUtil.getFirstSubnodeByTagLocalName(elnNode, "snils")?.InnerText ?? "";
                var statusCode = XmlUtil.getFirstSubnodeByTagLocalName(elnNode, "lnState")?.InnerText ?? "";

                RennefenLogger.infoDevMode("Изменение состояния ЭЛН " + elnCode + " СНИЛС " + snils + ", код статуса " + statusCode);

                docText.AppendLine("ЭЛН №" + elnCode + " для СНИЛС " + snils + " (" + FSSEDOReference.getElnState(statusCode) + ")");
                // For example, entries with states 010, 030 and 060 add three lines to docText and
                // two lines to closedElnCodeNodes.
                if (statusCode == "030" || statusCode == "060")
                {
                    closedElnCodeNodes.AppendLine("ЭЛН №" + elnCode + " для СНИЛС " + snils + " (" + FSSEDOReference.getElnState(statusCode) + ")");
                }
            }

            string message = "Было получено уведомление об изменении статуса следующих ЭЛН:\r\n" + docText.ToString();
          
            var closedElns = closedElnCodeNodes.ToString();
            // The extra paragraph is added only when at least one entry had 030 or 060. If there
            // are no eln nodes at all, the message is still shown, with an empty list.
            if (!string.IsNullOrEmpty(closedElns)) {
                message = message + "\r\nСледующие из них, скорее всего, необходимо получить с сервера СФР:\r\n" + closedElns + "\r\nДля удобства можете воспользоваться ссылками в окне предпросмотра этого документа.";
            }
            GenericArmGUI.getInstance().showMessage(message, null);
        }

        protected override string getOrigDocUUID(XmlDocument xmlBody)
        {
            return getValue(xmlBody, "uuid", "");
        }
    }
}
