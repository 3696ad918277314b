/*
 * Handles the processing result for a payment-termination notice (code 10610) and records it on
 * the original outgoing document, which is found through getOrigDocUUID. processMessageXml reads
 * the status and gathers error and warning texts. It then writes one history entry, sets the
 * external state according to the status and saves the original.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Courier.NET.engine;
using MelveLin.util;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;
using MelveLin;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.NoticeTermination
{
    /// <summary>Плагин для обработки входящего документа "Результат обработки извещения о прекращении выплаты от СФР".</summary>
    [CourierDocPlugin]
    public class FSSEDOExchangeNoticeTerminationResultECPPlugin : FSSEDOIncomingDocExchangePlugin
    {
        protected override void init()
        {
            base.init();
            code = "10610";
            // Requires the original document, which is located by the UUID from getOrigDocUUID.
            originalDocNeeded = true;
        }

        protected override void processMessageXml(XmlDocument xmlBody)
        {
            // Without a found original, nothing is recorded and no exception is raised.
            if (originalDocument != null)
            {
                var statusNode = xmlBody.SelectSingleNode("//*[local-name()='status']");
                if (statusNode == null)
                {
                    // A missing status element aborts processing with an exception.
                    throw new Exception("Не обнаружен элемент status");
                }
                string status = statusNode.InnerText.Trim();

                // The lists stay empty when errorList or warnList is absent, so the matching
                // sections are left out of the text below.
                System.Collections.Generic.List<XmlNode> errors = new System.Collections.Generic.List<XmlNode>();
                XmlNode errNode = xmlBody.SelectSingleNode("//*[local-name()='errorList']");
                if (errNode != null)
                {
                    errors = XmlUtil.getSubnodesByLocalName(errNode, "error");
                }
                System.Collections.Generic.List<XmlNode> warns = new System.Collections.Generic.List<XmlNode>();
                XmlNode warnNode = xmlBody.SelectSingleNode("//*[local-name()='warnList']");
                if (warnNode != null)
                {
                    warns = XmlUtil.getSubnodesByLocalName(warnNode, "warn");
                }

                StringBuilder position = new StringBuilder();
                if (errors.Count > 0)
                {
                    position.AppendLine("Ошибки:");
                    foreach (XmlNode e in errors)
                        position.AppendLine(e.InnerText);
                }
                if (warns.Count > 0)
                {
                    position.AppendLine("Предупреждения:");
                    foreach (XmlNode w in warns)
                        position.AppendLine(w.InnerText);
                }
                // Two errors and no warnings give the line Ошибки: followed by the two texts.
                // TrimEnd removes the final line break, and with both lists empty the text is
                // empty.
                string positionText = position.ToString().TrimEnd();

                if (status == "PROCESSED")
                {
                    string resultText = "Документ успешно обработан в СФР";
                    if (!string.IsNullOrEmpty(positionText)) resultText += "\r\n" + positionText;
                    originalDocument.addDocHistoryItem("INFO", "MAIL", resultText, this.document.Id);
                    // Only the success branch uses updateExtStateByPriority with getStatePriority;
                    // the other branches set the state directly.
                    originalDocument.updateExtStateByPriority("ACCEPTED", new Func<string, int>(FSSEDOIncomingDocExchangePlugin.getStatePriority), true);
                    originalDocument.confirmDate = DateTime.Now;
                }
                else if (status == "ERROR")
                {
                    string resultText = "Документ не принят. Обнаружены ошибки форматно-логического контроля.";
                    if (!String.IsNullOrEmpty(positionText)) resultText += "\r\n" + positionText;
                    originalDocument.addDocHistoryItem("ERROR", "MAIL", resultText, this.document.Id);
                    originalDocument.updateDocExtState("REJECTED");
                }
                else
                {
                    // Any other status, compared case-sensitively, is logged as a warning with its
                    // raw value and sets the ERROR state.
                    originalDocument.addDocHistoryItem("WARN", "MAIL", "Неизвестный статус обработки: " + status, this.document.Id);
                    originalDocument.updateDocExtState("ERROR");
                }
                // Saves the original once after the branch, including the confirmDate set on
                // success.
                originalDocument.update();
            }
        }

        /// <summary>
        /// Takes the UUID from the root responseOn attribute first, then from responseOn on any
        /// noticeTermination05Response element, and only then falls back to the base lookup.
        /// </summary>
        protected override string getOrigDocUUID(XmlDocument xmlBody)
        {
            XmlNode root = xmlBody.DocumentElement;
            if (root != null)
            {
                XmlAttribute respAttr = root.Attributes["responseOn"];
                if (respAttr != null && !String.IsNullOrEmpty(respAttr.Value))
                {
                    return respAttr.Value;
                }
            }
            string origDocUUID = XmlUtil.getXpathNodeTextValue(xmlBody, "//*[local-name()='noticeTermination05Response']/@*[local-name()='responseOn']");
            if (!String.IsNullOrEmpty(origDocUUID))
            {
                return origDocUUID;
            }
            return base.getOrigDocUUID(xmlBody);
        }
    }
}
