/*
 * Processes incoming letters from the tax office (code 03_01). It reads the subject from the
 * description document and links the letter to the taxpayer's original request named in ответНа.
 * It then extracts the letter body and header fields and saves them into the document's XML
 * content. A settings date checked in init decides the receipt-notice prefix and which
 * notification class is created. The confirmation goes out as a 03_03 document in the
 * ПисьмоНО/ИзвещениеПисьмоНП container.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using MelveLin.engine;
using Courier.NET.DB;
using Courier.NET.standard_plugins.nalog;
using MelveLin.util;
using MelveLin.transport;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;
using Courier.NET.engine;
using MelveLin.mns.Format534;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.NoLetter {
    [CourierDocPlugin]
    public class ExchangeNoLetterDocPlugin : ExchangeIncomingDocPlugin534 {
        /// <summary>
        /// Set in init from the NOLetter Date504 setting. It stays false when init runs while
        /// plugins are loading.
        /// </summary>
        protected bool isFormat503;

        protected override void init() {
            base.init();

            docType = DOCTYPE534_IN_OUT;
            code = "03_01";

            mainIncomingDocXsdFileName = "";
            mainDocType = "письмо";
            mainDocTypeCode = "01";

            exchangeType = "ПисьмоНО";
            exchangeTypeCode = "03";

            transactionType = "ПисьмоНО";
            transactionTypeCode = "01";

            descriptionFileName = "TR_PISRAS.xml";
            descriptionDocType = "описание";

            confirmationDocType = "извещениеОПолучении";
            confirmationDocTypeCode = "05";

            isServiceMsg = false;
            isConfirmationNeeded = true;
            originalDocNeeded = false;
            // Maps container document type names to their two-digit type codes. For example,
            // описание maps to 02, the code parseMainDocument uses to fetch the description.
            docTypeCodes = new Dictionary<string, string> {
                {"письмо", "01"},
                {"подтверждениеДатыОтправки", "04"},
                {"приложение", "03"},
                {"описание", "02"},
                {"извещениеОПолучении", "05"}
            };

            // This step is skipped while plugins are loading, leaving isFormat503 false and
            // izvFilePrefix as the base left it. Otherwise the format is on once the setting date
            // is today or earlier. With the default of 1 January 2015 and any later today,
            // CompareTo is negative, so isFormat503 is true and the prefix is IZ_.
            if (!GenericPluginsManager.pluginsLoadingInProgress) {
                System.DateTime isFormat503Date = CourierEngine.Instance.getDateSetting("NOLetter", "Date504", new System.DateTime(2015, 1, 1));
				isFormat503 = isFormat503Date.CompareTo(System.DateTime.Now.Date) <= 0;
				if(isFormat503) {
	            	izvFilePrefix = "IZ_";
				}
				else {
					izvFilePrefix = "IP_";
				}
			}

        }

        protected override void initConfirmationDoc(CourierDocument confirmationDoc) {
            confirmationDoc.setDocType(DOCTYPE534_IN_OUT, "03_03");
        }

        protected override void initConfirmationContainer(UniFormatContainer container) {
            container.ExchangeType = "ПисьмоНО";
            container.ExchangeTypeCode = "03";

            container.TransactionType = "ИзвещениеПисьмоНП";
            container.TransactionTypeCode = "03";
        }

        protected override void parseMainDocument() {
            document.loadHeadersXml();
            XmlNode xmlDoc = document.getDocumentXmlNode();


            // Type code 02 is the description document, and its first тема element becomes the
            // document description.
            IUniFormDocument letterForFnsDoc = incomingContainer.getDocByTypeCode("02");
            try {
                XmlDocument letterForFnsXmlDoc = XmlUtil.loadFromBytes(letterForFnsDoc.DocContent);

                string descr = letterForFnsXmlDoc.GetElementsByTagName("тема")[0].InnerText;

                document.description = descr;

                // Writing the description onto the Info header is best effort, and any failure
                // there is ignored.
                try {
                    XmlUtil.setAttrValue(xmlDoc.OwnerDocument.GetElementsByTagName("Info")[0],
                                         "Описание", descr);
                }
                catch {
                }


                // The lookup takes the lowest DOC_ID with that GUID whose sender or recipient is
                // the local organization. No match leaves originalDocId null.
                XmlNodeList related = letterForFnsXmlDoc.GetElementsByTagName("ответНа");
                if (related != null && related.Count > 0) {
                    string messageId = related[0].InnerText;

                    // ищем doc_id, по doc_guid
                    // и проверяем, что документ адресован нам или что-то пошло не так

                    originalDocId =
                                    DBHelper.executeScalar<int?>(@"select top(1) DOC_ID from DOCS 
                    where DOC_GUID=@param1  AND (DOC_SENDER_ABN_ID=@param2 OR DOC_RECIPIENT_ABN_ID=@param2) order by DOC_ID asc",
                                                                 messageId, engine.LocalOrganization.Id);


                    // When the reference has no match and user group mode is allowed, the user may
                    // stop processing. Answering yes throws an exception worded to mark the
                    // document as processed with an error.
                    if (!string.IsNullOrEmpty(messageId) && originalDocId == null &&
                        CourierEngine.Instance.isUserGroupModeAllowed()) {
                        if (Courier.NET.GUI.CourierGUI.Instance.showWarningDlgYesNo(
                            "Не смогли найти исходное обращение для письма \'" +
                            TextUtils.truncateWithEllipsis(document.description, 32) +
                            "\'.\r\nОбычно это обозначает, что ответ предназначен пользователю с другой группой доступа. \r\nПрервать обработку письма, чтобы его смог обработать тот, кому оно предназначено?")) {
                            throw new RegularExceptionWithMessage(
                                "Обработка сообщения прервана пользователем, документ будет помечен как обработанный с ошибкой, это ШТАТНО.",
                                "WARN");
                        }
                    }
                }

                if (originalDocId != null) {
                    document.relatedOriginalDocId = originalDocId;
                    document.relatedDocId = originalDocId;
                }
            }
            catch (RegularExceptionWithMessage) {
                throw;
            }
            catch (Exception e) {
                RennefenLogger.error("Ошибка связывания с оригинальным обращением", e);
            }

            // The suffix check is case-sensitive, so only names ending in lowercase .xml are
            // parsed as structured letters. Dates are written as dd.MM.yyyy, so 5 March 2015
            // becomes 05.03.2015. The original request number and date headers are added only when
            // present.
            if (mainUniDocument.OriginalDocFileName.EndsWith(".xml")) {

                PismoNO534Doc doc = new PismoNO534Doc();
                doc.parse(XmlUtil.loadFromBytes(mainDocContent));

                document.addXmlDocHeader(xmlDoc, "Body", doc.LetterText);
                document.addXmlDocHeader(xmlDoc, "НомерПисьма", doc.LetterNumber, true);
				if (!string.IsNullOrEmpty(doc.LetterNumOriginal))
					document.addXmlDocHeader(xmlDoc, "НомерОбращ", doc.LetterNumOriginal);
                if (doc.LetterDate != null)
                    document.addXmlDocHeader(xmlDoc, "ДатаПисьма", (doc.LetterDate.Value.ToString("dd.MM.yyyy")), true);
				if (doc.LetterDateOriginal != null)
					document.addXmlDocHeader(xmlDoc, "ДатаОбращ", (doc.LetterDateOriginal.Value.ToString("dd.MM.yyyy")), true);
            } else {
                // Non-XML content is decoded as windows-1251, and characters not allowed in XML
                // are replaced by spaces before it goes into the Body header.
                string body = System.Text.Encoding.GetEncoding(1251).GetString(mainDocContent);

                // просим очистить от запрещеных символов для xml до загрузки
                body = XmlUtil.cleanFromForbiddenXmlChars(body, " ");

                document.addXmlDocHeader(xmlDoc, "Body", body);
            }
	
            // The edited headers are saved into the document's XML content before the record
            // itself is updated.
            document.updateDocContentXML(xmlDoc.OwnerDocument);
            document.update();
        }

        /// <summary>
        /// Uses the TC notification variant once isFormat503 is on, and the plain one otherwise.
        /// </summary>
        protected override ReceiveNotificationDoc createReceiveNotification() {
        	if(!isFormat503)
            	return new ReceiveNotificationDoc();
            return new TCReceiveNotificationDoc();
        }
    }
}
