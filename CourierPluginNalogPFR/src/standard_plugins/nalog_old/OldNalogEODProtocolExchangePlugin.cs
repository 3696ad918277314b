/*
 * Processes an incoming EOD protocol that reports the outcome of a submission. processMainFile
 * parses the main file into the protocol field, and updateRelatedDocState reads the ОбщСвУвед
 * element from that field to set the original document's external state and add history entries.
 * Because updateRelatedDocState depends on protocol having been loaded by processMainFile, the
 * protocol must be parsed before the state update.
 */
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.standard_plugins.nalog_old;
using System;
using System.IO;
using System.Xml;

namespace CourierPluginNalogPFR.standard_plugins.nalog_old
{
    [CourierDocPluginAttribute]
    public class OldNalogEODProtocolExchangePlugin : OldNalogIncomingExchangePlugin
    {
        /// <summary>
        /// Parsed protocol XML shared by the two overrides; it stays null until processMainFile
        /// runs.
        /// </summary>
        protected XmlDocument protocol;

        protected override void init()
        {
            docType = DOCTYPE_NALOG_IN;
            code = NO_UU_X_TAX_TYPE;
            isServiceMessage = false;
        }

        protected override void updateRelatedDocState()
        {
            // Without a linked original, only a warning is logged on this message and no state
            // changes.
            if (!document.relatedOriginalDocId.HasValue)
            {
                document.addDocHistoryItem("WARN", "PROCESS", "Не обнаружен исходный связанный документ!");
                return;
            }

            CourierDocument origDoc = new CourierDocument();
            origDoc.getById(document.relatedOriginalDocId.Value);

            XmlNodeList nodes = protocol.GetElementsByTagName("ОбщСвУвед");

            // Only the first ОбщСвУвед element is used; a protocol without one stops processing
            // with an exception.
            if (nodes.Count == 0)
                throw new Exception("В протоколе не обнаружен тэг ОбщСвУвед!");

            XmlNode node = nodes[0];
            string uut = XmlUtil.getAttrValue(node, "ПрУточ");
            string regNom = XmlUtil.getAttrValue(node, "РегНом");

            origDoc.addDocHistoryItem("INFO", "MAIL", "Получено уведомление об уточнении: " + document.description, document.Id);
            string newState = "";

            // ПрУточ equal to "1" gives EOD_OK. Otherwise, a non-empty РегНом gives EOD_UU
            // (accepted but needing clarification), and an empty one gives EOD_ERROR (rejected).
            // For example, ПрУточ "0" with a РегНом present gives EOD_UU.
            if (uut.Equals("1"))
            {
                newState = "EOD_OK";
                origDoc.addDocHistoryItem("INFO", "PROCESS", "Документ принят ЭОД, Рег. номер: " + regNom, document.Id);
            }
            else
            {
                if (!String.IsNullOrEmpty(regNom))
                {
                    newState = "EOD_UU";
                    origDoc.addDocHistoryItem("WARN", "PROCESS", "Документ принят ЭОД (требуются уточнения!), Рег. номер: " + regNom, document.Id);
                }
                else
                {
                    newState = "EOD_ERROR";
                    origDoc.addDocHistoryItem("ERROR", "PROCESS", "Документ ОТВЕРГНУТ ЭОД!", document.Id);
                }
            }
            string updatedState = newState;
            origDoc.updateDocExtState(updatedState);
        }

        protected override void processMainFile(byte[] content)
        {
            protocol = new XmlDocument();
            // With no resolver, the parser does not fetch external DTDs or entities that the
            // received file refers to.
            protocol.XmlResolver = null;
            protocol.Load(new MemoryStream(content));
        }
    }
}
