/*
 * Handles an incoming error message, which needs no confirmation and may arrive without a linked
 * original. findOriginalDocId links it by exchange GUID. If that match is an incoming document, it
 * switches to the newest outgoing document sent in relation to it, then tries to narrow the link
 * by the file name listed in the attached описаниеОшибочногоПакета. parseMainDocument copies the
 * error description and code into the message's own content XML and keeps the description in
 * errorDescription. updateOriginalDocState then reads errorDescription to decide between marking
 * the original ERROR and only logging warnings.
 */
using System;
using System.Xml;
using MelveLin.transport;
using Courier.NET.engine;
using Courier.NET.DB;
using System.Windows.Forms;
using Courier.NET.GUI;
using MelveLin.util;
using MelveLin.engine;
using MelveLin.GUI;
using System.IO;

namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
    [CourierDocPlugin]
    public class ExchangeErrorDocPlugin : ExchangeIncomingDocPlugin534
    {
        /// <summary>
        /// Starts as an empty string, so the Contains check in updateOriginalDocState works even if
        /// parseMainDocument never filled it.
        /// </summary>
        protected string errorDescription = "";
        protected override void init()
        {
            docType = DOCTYPE534_IN_OUT;
            mainDocType = "сообщениеОбОшибке";
            isServiceMsg = true;
            isConfirmationNeeded = false;

            exchangeTypeCode = "07";
            transactionType = "СообщениеОбОшибке";
            transactionTypeCode = "01";
            // Built from the two codes above, giving "07_01".
            code = exchangeTypeCode + "_" + transactionTypeCode;
            mainDocTypeCode = "01";

            // An unlinked error message is accepted; findOriginalDocId then only shows a warning.
            originalDocNeeded = false;
        }

        /// <summary>
        /// The first query takes the earliest document with the same exchange GUID where the local
        /// organization is sender or recipient. It excludes this message itself and anything in
        /// state RECEIVED. If nothing matches, originalDocId is null.
        /// </summary>
        protected override void findOriginalDocId(UniFormatContainer container)
        {
            // ищем документ с тем же GUID обмена (кроме самого сообщения и полученных документов), найденный документ - это originalDocument (наш исходный документ)
            originalDocId = DBHelper.executeScalar<int?>(@"select top(1) DOC_ID from DOCS 
                    where DOC_GUID=@param1 AND (DOC_SENDER_ABN_ID=@param2 OR DOC_RECIPIENT_ABN_ID=@param2) AND DOC_ID<>@param3 AND DOC_STATE<>'RECEIVED' order by DOC_ID asc",
                new object[] { container.ExchangeId, engine.LocalOrganization.Id, document.Id });

            if (originalDocId != null)
            {
                // Формат ошибки не позволяет указать ID исходного документа, у которого произошла ошибка
                // Порой по GUID попадается неверное связывание, уточняем в описании ошибочного пакета (если можно)
                originalDocument = new CourierDocument(engine.getDBConnection(), engine);
                originalDocument.getById((int)originalDocId);

                // Keeps the first match, because originalDocId is overwritten below while the
                // file-name lookup still has to search relative to this document.
                int? prevOriginalId = originalDocId; // первый исходный документ

                if (originalDocument.isIncoming) // если по GUID нашли не исходный, а входящий, то надо найти ещё исходный исходящий, который в RECEIVED
                {
                    RennefenLogger.info("Нашли исходный входящий " + originalDocument.filename + ", ищем последний исходящий...");
                    // Finds the newest document sent by the local organization whose
                    // DOC_ORIG_REL_DOC_ID points at the incoming match. The result is null if no
                    // such reply exists.
                    originalDocId = DBHelper.executeScalar<int?>(@"select top(1) DOC_ID from DOCS 
                    where DOC_ORIG_REL_DOC_ID=@param1 AND (DOC_SENDER_ABN_ID=@param2) order by DOC_ID desc",
                        new object[] { originalDocId, engine.LocalOrganization.Id });

                    // теперь делаем самый правильный способ связывания ошибки по описанию ошибочного пакета (файл в формате xml),
                    // если не получилось - выводим предупреждение в лог и оставляем найденный последний исходящий
                    try
                    {
                        // Attachments are decompressed before the description file is searched and
                        // parsed as XML.
                        container.decompressAllDocs();
                        IUniFormDocument uniDoc = container.getDocByType("описаниеОшибочногоПакета");
                        if (uniDoc != null)
                        {
                            XmlDocument xmlDoc = new XmlDocument();
                            xmlDoc.Load(new MemoryStream(uniDoc.DocContent));

                            XmlNodeList IsxNodes = xmlDoc.GetElementsByTagName("документ");
                            if (IsxNodes.Count > 0)
                            {
                                // Only the first документ element is used. A missing attribute
                                // throws, which the catch below turns into a log warning, so the
                                // link from the previous query stays in place.
                                string isxFilename = IsxNodes[0].Attributes["исходноеИмяФайла"].Value; // первый документ в списке считаем исходным
                                RennefenLogger.info("Считаем исходным именем файла первое упомянутое в описании ошибочного пакета: " + isxFilename);

                                // Same relation and sender filter as before, narrowed by file
                                // name. For example, several replies to one incoming document are
                                // told apart by DOC_FILENAME, and the newest one with that name
                                // wins.
                                int? isxDocId = DBHelper.executeScalar<int?>(@"select top(1) DOC_ID from DOCS 
                    where DOC_ORIG_REL_DOC_ID=@param1 AND (DOC_SENDER_ABN_ID=@param2) AND DOC_FILENAME=@param3 order by DOC_ID desc",
                                        new object[] { prevOriginalId, engine.LocalOrganization.Id, isxFilename });

                                if (isxDocId != null)
                                    originalDocId = isxDocId;
                                else
                                {
                                    RennefenLogger.warn("Не обнаружили исходного связанного пакета с именем документа " + isxFilename + ", используем последний входящий!");
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Refinement failures are only logged, never propagated, so linking still
                        // succeeds with the coarser result.
                        RennefenLogger.warn("Ошибка при попытке более точного связывания с исходным файлом по приложенному описанию исходного пакета: " + ex.Message);
                    }
                }
            }
            else
            {
                // поскольку в некоторых случаях потенциально возможно получить сообщение об ошибке входящего тоже, возможность не связанной ошибки делаем допустимой
                CourierGUI.Instance.showWarningMessage("Получено сообщение об ошибке, которое невозможно привязать к какому-либо исходящему сообщению (в некоторых случаях это допустимо).");
            }
        }

        /// <summary>
        /// Copies описание and кодОшибки into header fields of the message's own XML and embeds the
        /// whole error XML under a Содержимое node, then saves it. The description is also kept for
        /// updateOriginalDocState.
        /// </summary>
        protected override void parseMainDocument()
        {
            XmlDocument uniDoc = XmlUtil.loadFromBytes(mainUniDocument.DocContent);

            string docContent = document.getDocContentXML();
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(docContent);
            XmlNode docNode = document.getDocumentXmlNode(xmlDoc);

            RennefenLogger.info("Содержимое сообщения об ошибке:\r\n" + uniDoc.OuterXml);

            XmlNode node = uniDoc.SelectSingleNode("/ошибка/описание");
            errorDescription = node.InnerText;
            document.addXmlDocHeader(docNode, "описание", node.InnerText, true);

            node = uniDoc.SelectSingleNode("/ошибка/кодОшибки");
            document.addXmlDocHeader(docNode, "кодОшибки", node.InnerText, true);

            XmlNode newNode = XmlUtil.AppendNode(docNode, "Содержимое", "");
            // Setting InnerXml re-parses the error root's markup inside the new node, so the full
            // received message is stored in the document content.
            newNode.InnerXml = uniDoc.DocumentElement.OuterXml;

            document.updateDocContentXML(xmlDoc);
        }

        protected override bool isMainDoc(UniFormDocument uniDoc)
        {
            return uniDoc.DocType == "сообщениеОбОшибке";
        }

        protected override void updateOriginalDocState()
        {
            // With no linked original, nothing is updated.
            if (originalDocument == null) return;

            string originalState = originalDocument.extState;
            // The description is appended to errorMsgForIncoming for every error message, whatever
            // the original's state.
            errorMsgForIncoming += "Принято сообщение об ошибке (см. связанные): " + errorDescription + "\r\n";
            // The original is set to ERROR only while it is still early in its life (empty,
            // CONFIRMED or DELIVERED), and only if the description does not say that resending is
            // not required. For example, DELIVERED with an ordinary description becomes ERROR,
            // while ACCEPTED only gets two WARN history entries.
            if ((String.IsNullOrEmpty(originalState) || originalState.Equals("CONFIRMED") || originalState.Equals("DELIVERED")) && !errorDescription.Contains("повторная отправка документа НЕ ТРЕБУЕТСЯ!"))
            {
                originalDocument.updateDocExtState("ERROR");
                
                originalDocument.addDocHistoryItem("ERROR", "MAIL", "Принято сообщение об ошибке (см. связанные)!", document.Id);
                originalDocument.addDocHistoryItem("ERROR", "MAIL", errorDescription, document.Id);
            }
            else
            {
                originalDocument.addDocHistoryItem("WARN", "MAIL", "Принято сообщение об ошибке (см. связанные)!", document.Id);
                originalDocument.addDocHistoryItem("WARN", "MAIL", errorDescription, document.Id);
            }
        }

        public override bool processIncoming(UniFormatContainer container)
        {
            // Returns the base result unchanged.
            bool res = base.processIncoming(container);
            return res;
        }

        /// <summary>
        /// Empty body; the base implementation is not called, so no sign-flag check runs here.
        /// </summary>
        protected override void checkSignFlags(UniFormDocument uniDoc, bool isMainDoc)
        {
        }
    }
}
