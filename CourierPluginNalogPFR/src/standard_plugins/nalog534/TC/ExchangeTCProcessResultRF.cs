/*
 * Handles the result-of-check message for a TC application (code 09_07) and answers it with a
 * 09_09 confirmation. Three main document types are accepted. "сообщениеОПростОтметки" and
 * "уведомлениеОбОтказеОтметки" carry the decision in their type and need a matching filename
 * prefix. "сообщениеОПроверке" carries it in the Отметка attribute, which parseMainDocument stores
 * in otmetka. updateOriginalDocState then sets the original document to EOD_OK or EOD_ERROR
 * without checking its current state, and records the decision in its history.
 */
namespace CourierPluginNalogPFR.standard_plugins.nalog534.TC
{
    using MelveLin.mns;
    using MelveLin.transport;
    using MelveLin.util;
    using Courier.NET.DB;
    using Courier.NET.engine;
    using System;
    using System.Text;
    using System.Xml;

    [CourierDocPlugin]
    public class ExchangeTCProcessResultRF : ExchangeTCIncomingDocPlugin534
    {
        /// <summary>
        /// Holds the value of the Отметка attribute. It stays "0" when parsing is skipped or finds
        /// no СвПроверка tag, and updateOriginalDocState reports that as an undetermined decision.
        /// </summary>
        private string otmetka = "0";

        protected override void init()
        {
            base.init();
            base.docType = DOCTYPE534_IN_OUT;
            this.code = "09_07";
            this.mainDocType = "сообщениеОПроверке";
            this.isServiceMsg = true;
            this.isConfirmationNeeded = true;
            this.mainIncomingDocXsdFileName = TS_PO_XSD;
        }

        protected override void initConfirmationContainer(UniFormatContainer container)
        {
            container.ExchangeType = "Заявление";
            container.ExchangeTypeCode = "09";
            container.TransactionType = "ИзвещениеРезультатОбработкиРФНП";
            container.TransactionTypeCode = "09";
            // The new-format switch changes only the transaction type name. The code "09" is the
            // same in both cases.
            if (ExchangeTCDocPlugin534.isNewTCFormat())
            {
                container.TransactionType = "ИзвещениеРезультатОбработкиНП";
                container.TransactionTypeCode = "09";
            }
        }

        protected override void initConfirmationDoc(CourierDocument confirmationDoc)
        {
            confirmationDoc.setDocType(DOCTYPE534_IN_OUT, "09_09");
        }

        protected override bool isMainDoc(UniFormDocument uniDoc)
        {
            return (((uniDoc.DocType.Equals("сообщениеОПроверке") || uniDoc.DocType.Equals("уведомлениеОбОтказеОтметки")) || uniDoc.DocType.Equals("сообщениеОПростОтметки")));
        }

        protected override void parseMainDocument()
        {
            String upper = base.document.filename.ToUpper();
            // Files with these prefixes carry their decision in the document type, so no attribute
            // is read and otmetka keeps its value. The name is upper-cased first, so "ts_po_x.xml"
            // matches too.
            if ((upper.StartsWith("TS_PO") || upper.StartsWith("PO_ONZVLRPOK")) || (upper.StartsWith("TS_UO") || upper.StartsWith("UO_ONZVLRPOK")))
            {
                return;
            }
            XmlDocument document = new XmlDocument();
            // The content bytes are decoded with the fixed code page 0x4e3 before parsing. LoadXml
            // takes a string, so an encoding named in the XML declaration does not drive decoding.
            document.LoadXml(Encoding.GetEncoding(0x4e3).GetString(base.mainDocContent));
            XmlNodeList elementsByTagName = document.GetElementsByTagName("СвПроверка");
            if (elementsByTagName.Count < 1)
            {
                RennefenLogger.info("Не обнаружен тэг с именем СвПроверка, невозможно узнать результат обработки, либо документ не содержит по формату этой информации.");
            }
            else
            {
                // Only the first СвПроверка element is read when several are present.
                this.otmetka = elementsByTagName[0].Attributes["Отметка"].Value.ToString();
                RennefenLogger.info("Значение тэга Отметка: " + this.otmetka);
            }
        }

        protected override void updateOriginalDocState()
        {
            String fileName = base.document.filename.ToUpper();
            if (base.mainUniDocument.DocType == "сообщениеОПростОтметки")
            {
                // The type alone isn't enough: the filename must also carry a matching prefix.
                // Otherwise only a warning entry is added and the state is not touched.
                if (fileName.StartsWith("TS_PO") || fileName.StartsWith("PO_ONZVLRPOK"))
                {
                    base.originalDocument.extState = "EOD_OK";
                    base.originalDocument.addDocHistoryItem("INFO", "MAIL", "Пришло сообщение о проверке. Решение: проставлена отметка налогового органа об уплате косвенных налогов в полном объеме", base.document.Id);
                    base.originalDocument.updateDocExtState(base.originalDocument.extState);
                }
                else
                {
                    base.originalDocument.addDocHistoryItem("WARN", "MAIL", "Пришло сообщение о простановке отметки, но префикс имени документа не соответствует нужному!", base.document.Id);
                }
            }
            else if (base.mainUniDocument.DocType == "уведомлениеОбОтказеОтметки")
            {
                if (fileName.StartsWith("TS_UO") || fileName.StartsWith("UO_ONZVLRPOK_"))
                {
                    base.originalDocument.extState = "EOD_ERROR";
                    base.originalDocument.addDocHistoryItem("WARN", "MAIL", "Пришло сообщение о проверке. Решение: принято решение об ОТКАЗЕ в проставлении отметки!", base.document.Id);
                    base.originalDocument.updateDocExtState(base.originalDocument.extState);
                }
                else
                {
                    base.originalDocument.addDocHistoryItem("WARN", "MAIL", "Пришло сообщение об отказе в простановке отметки, но префикс имени документа не соответствует нужному!", base.document.Id);
                }
            }
            else if (base.mainUniDocument.DocType == "сообщениеОПроверке")
            {
                // EOD_OK is the default for this type, and only Отметка "3" turns it into
                // EOD_ERROR. Example: otmetka "2" gives EOD_OK with the exemption wording, while
                // "0" gives EOD_OK with a warning that the decision is undetermined.
                base.originalDocument.extState = "EOD_OK";
                if (this.otmetka.Equals("1"))
                {
                    base.originalDocument.addDocHistoryItem("INFO", "MAIL", "Пришло сообщение о проверке. Решение: проставлена отметка налогового органа об уплате косвенных налогов в полном объеме", base.document.Id);
                }
                else if (this.otmetka.Equals("2"))
                {
                    base.originalDocument.addDocHistoryItem("INFO", "MAIL", "Пришло сообщение о проверке. Решение: проставлена отметка налогового органа об уплате косвенных налогов в полном объеме (освобождении от налогообложения НДС и (или) акцизами)", base.document.Id);
                }
                else if (this.otmetka.Equals("3"))
                {
                    base.originalDocument.addDocHistoryItem("WARN", "MAIL", "Пришло сообщение о проверке. Решение: принято решение об ОТКАЗЕ в проставлении отметки!", base.document.Id);
                    base.originalDocument.extState = "EOD_ERROR";
                }
                else
                {
                    base.originalDocument.addDocHistoryItem("WARN", "MAIL", "Пришло сообщение о проверке, решение - неопределенное (исходя из значения Отметки [" + this.otmetka + "])", base.document.Id);
                }
                // The state is written for every Отметка value, including unrecognised ones.
                base.originalDocument.updateDocExtState(base.originalDocument.extState);
            }
            else
            {
                base.originalDocument.addDocHistoryItem("WARN", "MAIL", "Пришел неизвестный тип ответа ЭОД: " + base.mainUniDocument.DocType, base.document.Id);
            }
        }

        protected override void checkMainFileXml(UniFormDocument uniDoc)
        {
            // Only the refusal type swaps the schema. Other types keep the field's current value,
            // which init sets to TS_PO_XSD.
            if (uniDoc.DocType == "уведомлениеОбОтказеОтметки")
            {
                this.mainIncomingDocXsdFileName = TS_UO_XSD;
            }
            base.checkMainFileXml(uniDoc);
        }
    }
}
