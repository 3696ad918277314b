/*
 * Handles mail exchange with the tax server labelled "НБО". Each incoming message is matched to a
 * subscriber by its sender address and becomes a NALOG-IN document. The document's subtype comes
 * from the X-Tax-Type header or from the subject prefix, and it is linked to the earlier document
 * whose GUID arrives in X-Message-ID. An empty body means the payload is the first attachment; a
 * non-empty body is stored as a protocol text. Outgoing documents are narrowed by an extra SQL
 * filter, and received containers are passed to the exchange-document plugin chosen for each
 * document.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MelveLin.engine;
using MelveLin.network;
using MelveLin.network.mime;
using Courier.NET.engine;
using Courier.NET.standard_actions;
using Courier.NET.DB;
using System.Net.Mail;
using MelveLin.util;
using System.IO;
using System.Xml;
using Courier.NET.GUI;
using System.Data;
using System.Windows.Forms;
using CourierPluginNalogPFR.standard_plugins.rosstat;
namespace Courier.NET.standard_plugins.nalog_old
{
    [Plugin]
    public class OldMailExchangeAction : StandardMailExchangeAction
    {
        private ICourierFilestore store = CourierEngine.Instance.getFileStore();



        /// <summary>
        /// Sets the server description before the base initialisation runs, so the base setup sees
        /// the "НБО" value.
        /// </summary>
        protected override bool initExchangeEngine()
        {
            ExchServerDescription = "НБО";
            return base.initExchangeEngine();
        }

        /// <summary>
        /// Lets subclasses run the base initialisation without this class's description override.
        /// </summary>
        protected bool initExchangeEngineBase()
        {
            return base.initExchangeEngine();
        }


        protected override bool processIncomingMessage(SharpMessage msg, SimpleSingleAttachmentMessage bigMessage = null)
        {
            // Subscribers are looked up by email; when several share the address, the first
            // returned record owns the document.
            List<CourierAbonent> abs = AGenericDBRecord.getAll<CourierAbonent>("ABN_EMAIL=@param1", "", msg.FromAddress);
            if (abs.Count == 0)
            {
                base.writeToLog("Не удалось найти абонента с email '" + msg.FromAddress + "'.", "no");
                return false;
            }
            
            string documentName = msg.Subject;
            // The subject is recorded only for messages from a known sender, because an unknown
            // sender returns before this line.
            receivedMsgSubjects.Add(msg.Subject);
            string msgId = msg.MessageID;
            // When the subject holds a colon after its first character, the text after the last
            // colon becomes the id. For example, "Файл принят: ABC" gives "ABC"; otherwise the
            // Message-ID header is kept.
            if (documentName.IndexOf(':') > 0)  msgId = documentName.Substring(documentName.LastIndexOf(':') + 1).Trim();
            // Angle brackets are stripped, so "<id@host>" becomes "id@host".
            msgId = msgId.Replace("<", "").Replace(">", "");
            // A subject ending in a colon leaves an empty id, which is replaced by a fresh GUID.
            if (string.IsNullOrEmpty(msgId))
            {
                msgId = TextUtils.getGUIDNoDashes();
            }
            CourierDocument courierDocument = initIncomingDocument(abs[0], msgId);
            courierDocument.description = documentName;

            string x_doc_guid = msg.GetHeaderField("X-Message-ID");
            // Takes the smallest DOC_ID among documents with that GUID, or null when none match,
            // and uses it as both the original and the related id.
            courierDocument.relatedOriginalDocId = DBHelper.executeScalar<int?>("SELECT MIN(DOC_ID) FROM DOCS WHERE DOC_GUID=@param1", x_doc_guid);
            courierDocument.relatedDocId = courierDocument.relatedOriginalDocId;

            courierDocument.docType = "NALOG-IN";
            string xtaxtype = msg.GetHeaderField("X-Tax-Type");
            if (string.IsNullOrEmpty(xtaxtype)) xtaxtype = "";
            courierDocument.Code = getDocSubtypeByHeaders(documentName, xtaxtype);
            courierDocument.GUID = x_doc_guid;

            // An empty body means the report arrives as an attachment, and its type is resolved
            // from the header-derived subtype and the version.
            if (string.IsNullOrEmpty(msg.Body))  // по умолчанию 
            {
                courierDocument.typeId = courierDocument.getDocType(courierDocument.docType, courierDocument.Code, courierDocument.version);
                if (msg.Attachments.Count > 0)
                {
                    ICourierFilestore store = CourierEngine.Instance.getFileStore();
                    // Only the first attachment is inserted and stored; the loop breaks after it.
                    // The document is inserted before writing so that Id is available as the file
                    // key.
                    foreach (SharpAttachment att in msg.Attachments)
                    {
                        courierDocument.filename = att.Name;
                        courierDocument.insert();
                        byte[] bytes = new byte[att.Size];
                        att.Stream.Position = 0;
                        att.Stream.Read(bytes, 0, Convert.ToInt32(att.Size));
                        store.writeFile(courierDocument.Id, courierDocument.filename + ".zip", bytes);
                        break;
                    }
                }

            }
            else   // протоколы обработки: содержимое в теле письма
            {
                // A body-carried protocol is typed with the fixed subtype "ОШИБКА" and an empty
                // version, whatever subtype was derived above.
                courierDocument.typeId = courierDocument.getDocType(courierDocument.docType, "ОШИБКА", "");
                courierDocument.insert();
                // создать заголовок xml с указанием имени оригинального файла
                XmlDocument headerxml = courierDocument.generateXmlHeaders();
                courierDocument.addXmlDocHeader(courierDocument.getDocumentXmlNode(headerxml), "MailAttachmentName", courierDocument.filename, true);
                courierDocument.updateDocContentXML(headerxml);

                ICourierFilestore store = CourierEngine.Instance.getFileStore();
                // The body text is encoded in code page 1251 and stored under the document's
                // filename with a ".zip" suffix.
                store.writeFile(courierDocument.Id, courierDocument.filename + ".zip", Encoding.GetEncoding(1251).GetBytes(msg.Body));
                createTextContentFromMsg(courierDocument, msg.Body, msg.Subject);
            }

            return true;
        }

        /// <summary>
        /// The returned text begins with " AND" so it can be appended to an existing WHERE clause.
        /// It excludes document types with the RS prefix and the types ФСС, EGRIP and EGRUL.
        /// </summary>
        protected override string getExtraFilterForOutcomingDocs()
        {
            return " AND NOT DOC_TYPE_ID IN (SELECT DT_ID FROM DOC_TYPES WHERE DT_TYPE LIKE '" + RSDocPlugin.RS_TYPE_PREFIX + "%' OR DT_TYPE IN ('ФСС','EGRIP','EGRUL'))";
        }

        /// <summary>
        /// Gives subclasses the base message handling, bypassing this class's override.
        /// </summary>
        protected bool processIncomingMessageStandardWay(SharpMessage msg)
        {
            return base.processIncomingMessage(msg);
        }

        /// <summary>
        /// A non-empty X-Tax-Type always wins. Otherwise the subject prefix picks the subtype, and
        /// an unmatched subject yields the empty string passed in.
        /// </summary>
        protected virtual string getDocSubtypeByHeaders(string subject, string xTaxType)
        {
            string docSubtype = xTaxType;
            if (string.IsNullOrEmpty(xTaxType))
            {
                if (subject.StartsWith("Отчет НЕ принят:") ||
                    subject.StartsWith("Отчет принят:") ||
                    subject.StartsWith("Файл НЕ принят:") ||
                    subject.StartsWith("Файл принят:"))
                {
                    docSubtype = "ПРОТОКОЛ";
                }
                else if (subject.StartsWith("Подтверждение отправки файла:"))
                {
                    docSubtype = "ПОДТВОТПРАВКИ";
                }
                else if (subject.StartsWith("Квитанция о доставке файла в ИФНС:"))
                {
                    docSubtype = "ПОДТВПРИЕМА";
                }
                else if (subject.StartsWith("Сообщение от ИФНС:"))
                {
                    docSubtype = "ПИСЬМОИФНС";
                }
                else if (subject.StartsWith("Уведомление об уточнении налоговой декларации:"))
                {
                    docSubtype = "ПРОТОКОЛЭОД";
                }
                else if (subject.StartsWith("Протокол 2-НДФЛ:"))
                {
                    docSubtype = "ПРОТОКОЛНДФЛ";
                }
                else if (subject.StartsWith("Протокол обработки запроса:"))
                {
                    docSubtype = "ПРОТОКОЛОБР";
                }
                else if (subject.StartsWith("Информационная выписка:"))
                {
                    docSubtype = "1182034";
                }
            }
            return docSubtype;
        }




        /// <summary>
        /// Hands the container to the exchange plugin matching the document. A false result is only
        /// logged; nothing is returned or rethrown.
        /// </summary>
        protected override void processIncomingMessage(CourierDocument doc, byte[] containerBytes)
        {
            string docType = doc.docType;
            IExchangeDocPlugin excplugin = this.engine.PluginsManager.getExchangeDocPlugin(doc);
            bool sent = excplugin.processIncoming(containerBytes);
            if (!sent)
            {
                base.writeToLog("Ошибка обработки сообщения " + doc.filename + ": " + excplugin.getErrorMessageForIncoming(), "no");
            }
        }
    }
}
