/*
 * Handles the incoming 534 reply with code 01_04, which carries either a receipt or a refusal.
 * checkMainFileXml chooses the XSD by reply type before the base validation runs.
 * updateOriginalDocState moves the original to ACCEPTED or REJECTED and writes history.
 * parseRegNumber is static and is also used by ExchangeEODResult534. The required confirmation
 * gets document code 01_06 with exchange/transaction codes 01/06.
 */
using System;
using MelveLin.transport;
using Courier.NET.DB;
using System.Xml;
using MelveLin.util;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
    [CourierDocPlugin]
    public class ExchangeNOCheckResult : ExchangeIncomingDocPlugin534
    {
        protected override void init()
        {
            docType = DOCTYPE534_IN_OUT;
            code = "01_04";
            mainDocType = "06"; // типов документов действительно нет (см. XSD декларации) есть только типы транспортные InformationMessageNO
            isServiceMsg = true;
            isConfirmationNeeded = true;
        }

        protected override bool isMainDoc(UniFormDocument uniDoc)
        {
            return uniDoc.DocType.Equals("квитанцияОПриеме") || uniDoc.DocType.Equals("уведомлениеОбОтказе");
        }

        protected override void updateOriginalDocState()
        {
            // Captured before any change, so the final check below compares against the state the
            // original had before this reply.
            string origState = originalDocument.extState;
            if (mainUniDocument.DocType == "квитанцияОПриеме")
            {
                string regNumber = parseRegNumber(mainUniDocument);
                // REJECTED is not excluded here, so a receipt arriving after a refusal moves the
                // original to ACCEPTED.
                if (origState != "EOD_UU" && origState != "EOD_OK")
                { // EOD_UU ставится раньше, чем приходит извещение о приеме // EOD_OK ставится раньше
                    originalDocument.updateDocExtState("ACCEPTED");
                }
                originalDocument.addDocHistoryItem("INFO", "MAIL", "Документ загружен в ЭОД , Рег. номер: " + regNumber + " (получена квитанция о приеме)", document.Id);
            }
            else if (mainUniDocument.DocType == "уведомлениеОбОтказе")
            {
                // Only the in-memory value changes here. Saving it depends on the check at the end
                // of the method.
                originalDocument.extState = "REJECTED";
                originalDocument.addDocHistoryItem("ERROR", "MAIL", "Документ ОТВЕРГНУТ (получено уведомление об отказе)", document.Id);
            }
            else 
            {
                originalDocument.addDocHistoryItem("WARN", "MAIL", "Пришел неизвестный тип ответа ЭОД: " + mainUniDocument.DocType, document.Id);
            }
            // Writes the current in-memory state unless the original was EOD_ERROR, EOD_OK or
            // EOD_UU before this reply. For example, a refusal on an EOD_OK original changes
            // extState in memory but is not saved.
            if (origState != "EOD_ERROR" && origState != "EOD_OK" && origState != "EOD_UU")
                originalDocument.updateDocExtState(originalDocument.extState);
        }

        /// <summary>
        /// Reads the РегНом attribute of /Файл/Документ/СвКвит. Any exception while loading or
        /// looking it up leaves the default "[Не найден]".
        /// </summary>
        public static string parseRegNumber(UniFormDocument doc)
        {
            string regNumber = "[Не найден]";
            try
            {
                XmlDocument xmlDoc = XmlUtil.loadFromBytes(doc.DocContent);
                XmlNode node = xmlDoc.SelectSingleNode("/Файл/Документ/СвКвит");
                regNumber = XmlUtil.getAttrValue(node, "РегНом");
            }
            catch { }

            return regNumber;
        }

        protected override void initConfirmationDoc(CourierDocument confirmationDoc)
        {
            confirmationDoc.setDocType(DOCTYPE534_IN_OUT, "01_06");
        }

        protected override void initConfirmationContainer(UniFormatContainer container)
        {
            container.ExchangeType = "Декларация";
            container.ExchangeTypeCode = "01";
            container.TransactionType = "ИзвещениеРезультатПриемаНП";
            container.TransactionTypeCode = "06";
        }

        /// <summary>
        /// Receipts are validated against KV_OTCH_XSD and every other type against UO_OTCH_XSD. The
        /// field must be set before the base call, which performs the validation.
        /// </summary>
        protected override void checkMainFileXml(UniFormDocument uniDoc)
        {
            if (uniDoc.DocType == "квитанцияОПриеме")
                mainIncomingDocXsdFileName = KV_OTCH_XSD;
            else
                mainIncomingDocXsdFileName = UO_OTCH_XSD;
            base.checkMainFileXml(uniDoc);
        }
    }
}
