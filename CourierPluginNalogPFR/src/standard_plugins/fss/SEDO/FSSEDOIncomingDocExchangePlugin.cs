using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO
{
    /// <summary>
    /// Обработка входящего сообщения СЭДО (ФССЭДО, код = тип сообщения): содержимое уже записано в документ
    /// обменом (FSSEDOExchangeAction); здесь - реквизиты из сообщения, поиск исходного документа по uuid,
    /// разбор сообщения подклассом (processMessageXml), вложения.
    /// </summary>
    [CourierDocPlugin]
    public class FSSEDOIncomingDocExchangePlugin : DefaultExchangeDocPlugin
    {
        /// <summary>
        /// Сообщение не имеет смысла без исходного (ответного) документа
        /// </summary>
        protected bool originalDocNeeded = false;

        protected CultureInfo nfi = CultureInfo.GetCultureInfo("En-US");

        protected override void init()
        {
            docType = "ФССЭДО";
        }

        /// <summary>
        /// Приоритет доп. статуса исходного документа: статус заменяется только статусом не ниже
        /// </summary>
        public static int getStatePriority(string extState)
        {
            switch ((extState ?? "").Trim())
            {
                case "":
                    return 0;
                case "REGISTERED":
                    return 1;
                case "DELIVERED":
                    return 2;
                case "CONFIRMED":
                    return 3;
                case "EOD_UU":
                    return 4;
                case "ACCEPTED":
                case "EOD_OK":
                    return 5;
                case "REJECTED":
                case "EOD_ERROR":
                case "ERROR":
                    return 6;
                default:
                    return 1;
            }
        }

        public override bool processIncoming(byte[] content)
        {
            XmlDocument xmlBody = new XmlDocument();
            using (MemoryStream ms = new MemoryStream(content))
                xmlBody.Load(ms);

            addExtraHeaders(xmlBody);

            string uuid = getOrigDocUUID(xmlBody);
            if (!string.IsNullOrEmpty(uuid))
                originalDocument = findOrigDocByUUID(uuid);
            if (originalDocument != null)
            {
                document.relatedDocId = originalDocument.Id;
                document.relatedOriginalDocId = originalDocument.relatedOriginalDocId ?? originalDocument.Id;
                document.update();
            }
            else if (originalDocNeeded)
            {
                RennefenLogger.warn("Не найден исходный документ для сообщения " + document.filename + " (uuid " + uuid + ")");
                document.addDocHistoryItem("WARN", "MAIL", "Не найден исходный документ (uuid " + uuid + ")");
            }

            processMessageXml(xmlBody);
            // обработанное сообщение выходит из RECEIVED (его больше не берет обработка принятых контейнеров)
            document.state = "PROCESSED";
            document.update();
            saveAttachments(xmlBody);
            createConfirmation();
            return true;
        }

        /// <summary>
        /// Реквизиты из сообщения (подклассы добавляют свои)
        /// </summary>
        protected virtual void addExtraHeaders(XmlDocument xmlBody)
        {
        }

        /// <summary>
        /// Разбор содержательной части сообщения
        /// </summary>
        protected virtual void processMessageXml(XmlDocument xmlBody)
        {
        }

        /// <summary>
        /// Идентификатор исходного документа, на который пришел ответ: атрибут responseOn корня сообщения
        /// (подклассы, у которых ссылка лежит в другом месте, ищут ее сами)
        /// </summary>
        protected virtual string getOrigDocUUID(XmlDocument xmlBody)
        {
            return xmlBody.DocumentElement == null ? "" : xmlBody.DocumentElement.GetAttribute("responseOn");
        }

        /// <summary>
        /// Исходный документ организации: присвоенный при отправке uuid (реквизит Uuid) или GUID документа
        /// </summary>
        protected virtual CourierDocument findOrigDocByUUID(string uuid)
        {
            return CourierDocument.get<CourierDocument>("DOC_SENDER_ABN_ID=@param1 AND (DOC_GUID=@param2 OR " +
                "DOC_ID IN (SELECT HEADER_DOC_ID FROM DOC_HEADERS WHERE HEADER_NAME='Uuid' AND HEADER_VALUE=@param2)) ORDER BY DOC_ID DESC",
                document.receiverAbnId, uuid);
        }

        /// <summary>
        /// Исходный документ в цепочке организации (входящий или исходящий) с этим uuid
        /// </summary>
        protected CourierDocument findOrigDocInChain(string uuid)
        {
            if (string.IsNullOrEmpty(uuid))
                return null;
            return CourierDocument.get<CourierDocument>("(DOC_SENDER_ABN_ID=@param1 OR DOC_RECIPIENT_ABN_ID=@param1) AND DOC_ID<>@param2 AND (DOC_GUID=@param3 OR " +
                "DOC_ID IN (SELECT HEADER_DOC_ID FROM DOC_HEADERS WHERE HEADER_NAME='Uuid' AND HEADER_VALUE=@param3)) ORDER BY DOC_ID",
                document.receiverAbnId, document.Id, uuid);
        }

        /// <summary>
        /// Вложения сообщения (по умолчанию - нет)
        /// </summary>
        protected virtual void saveAttachments(XmlDocument xmlBody)
        {
        }

        protected virtual void saveAttFromNode(HashSet<string> attNames, XmlNode attNode)
        {
        }

        /// <summary>
        /// Подтверждение получения (СЭДО подтверждает получение при выдаче сообщения)
        /// </summary>
        protected virtual void createConfirmation()
        {
        }

        /// <summary>
        /// Имя вложения, не повторяющее уже данные в этом сообщении: "a.pdf", "a (2).pdf", ...
        /// </summary>
        public static string fixAttName(string attName, HashSet<string> attNames)
        {
            string name = attName;
            int n = 1;
            while (attNames.Contains(name.ToLowerInvariant()))
            {
                n++;
                name = Path.GetFileNameWithoutExtension(attName) + " (" + n + ")" + Path.GetExtension(attName);
            }
            attNames.Add(name.ToLowerInvariant());
            return name;
        }

        protected string addXmlDocHeaderFromIncomingTag(XmlDocument xmlBody, XmlNode docNode, string tagName, string tagNS = "*",
            string attrName = "", string headerName = "", Func<string, string> convert = null, bool isMainHeader = true, bool addIfEmpty = true)
        {
            return FSSEDOUtil.addXmlDocHeaderFromIncomingTag(document, xmlBody, docNode, tagName, tagNS, attrName, headerName, convert, isMainHeader, addIfEmpty);
        }

        /// <summary>
        /// Текст первого тэга с этим локальным именем (в любом пространстве имен) или defValue
        /// </summary>
        protected string getValue(XmlDocument xmlBody, string tagName, string defValue)
        {
            XmlNodeList nodes = xmlBody.GetElementsByTagName(tagName, "*");
            return nodes.Count > 0 ? nodes[0].InnerText : defValue;
        }

        /// <summary>
        /// "2024-03-10" (возможно, с временем или зоной) -> "10.03.2024"; прочее - как есть
        /// </summary>
        protected string convertDateFromYMDtoDMY(string value)
        {
            if (string.IsNullOrEmpty(value) || value.Length < 10)
                return value;
            DateTime date;
            if (DateTime.TryParseExact(value.Substring(0, 10), "yyyy-MM-dd", nfi, DateTimeStyles.None, out date))
                return date.ToString("dd.MM.yyyy");
            return value;
        }
    }
}
