/*
 * Handles the result of the tax office's processing of a sent UT229 document, under code 12_04.
 * Receipts (квитанцияОПриеме) and refusals (уведомлениеОбОтказе) count as main documents, and each
 * is checked against its own XSD. updateOriginalDocState marks the sent document ACCEPTED for type
 * code 06 or REJECTED for 07. When getOrigTrebDoc finds the request the sent document answered,
 * the request gets a state or history entry as well. A confirmation is required; it is typed 12_06
 * and sent with transaction code 06.
 */
using MelveLin.transport;
using MelveLin.util;
using Courier.NET.engine;
using Courier.NET.DB;
using System;


namespace CourierPluginNalogPFR.standard_plugins.nalog534.ut229
{
    [CourierDocPlugin]
    public class ExchangeUT229NOCheckResult534 : ExchangeUT229IncomingDocPlugin534
    {
        protected override void init()
        {
            base.init();
            docType = DOCTYPE534_IN_OUT;
            code = "12_04";

            confirmationDocType = "извещениеОПолучении";
            confirmationDocTypeCode = "08";
            transactionTypeCode = "04";
            // These override the false isConfirmationNeeded set by
            // ExchangeUT229IncomingDocPlugin534.
            isServiceMsg = true;
            isConfirmationNeeded = true;            
        }

        override protected bool isMainDoc(UniFormDocument uniDoc)
        {
            return (uniDoc.DocType.Equals("квитанцияОПриеме") || uniDoc.DocType.Equals("уведомлениеОбОтказе"));
        }


        override protected void initConfirmationDoc(CourierDocument confirmationDoc)
        {
            confirmationDoc.setDocType(DOCTYPE534_IN_OUT, "12_06");
        }

        override protected void initConfirmationContainer(UniFormatContainer container)
        {
            //для квитанции о приеме
            container.ExchangeType = "Представление";
            container.ExchangeTypeCode = "12";
            container.TransactionType = "ИзвещениеРезультатПриемаНП";
            container.TransactionTypeCode = "06";
        }

        /// <summary>
        /// Takes relatedDocId when both links are set and it is the smaller; in every other case it
        /// takes relatedOriginalDocId, which may be null. Examples: links 15 and 20 give 15, 25 and
        /// 20 give 20, and 15 with null gives null. A result equal to the sent document's own Id is
        /// dropped. The document found must be addressed to the local organization and have a file
        /// name starting with ON_DOCNPNO, compared without upper-casing.
        /// </summary>
        virtual protected CourierDocument getOrigTrebDoc()
        {
            if (originalDocument == null) return null;
            RennefenLogger.infoDevMode(
                string.Format("Связки для описи: DocId={0}, RelatedDocId={1}, OrigRelDocId={2}", 
                originalDocument.Id, originalDocument.relatedDocId, originalDocument.relatedOriginalDocId));

            int? origDocId = ((originalDocument.relatedDocId <= originalDocument.relatedOriginalDocId) && (originalDocument.relatedDocId != null) && (originalDocument.relatedOriginalDocId != null)) ?
                originalDocument.relatedDocId : originalDocument.relatedOriginalDocId;
            if (origDocId == null || origDocId==originalDocument.Id) return null;
            CourierDocument origTrebDoc = CourierDocument.getById<CourierDocument>((int)origDocId);
            if (origTrebDoc != null && origTrebDoc.receiverAbnId == engine.LocalOrganization.Id && origTrebDoc.filename.StartsWith("ON_DOCNPNO"))
                {
                return origTrebDoc;
            }
            return null;
        }

        override protected void updateOriginalDocState()
        {
            var origTrebDoc = getOrigTrebDoc();
            // Both flags are false when originalDocument is null.
            bool origIsVerap = (originalDocument?.filename.ToUpper().StartsWith("ON_DOCNPNO_")) ?? false;
            bool origIsZvrap = (originalDocument?.filename.ToUpper().StartsWith("ON_UVNPDUS_")) ?? false;
            // Any type code other than 06 or 07 leaves both documents unchanged.
            if(mainUniDocument.DocTypeCode == "06")
            {
                originalDocument.extState = "ACCEPTED";
                originalDocument.addDocHistoryItem("INFO", "MAIL", "Документ загружен в ЭОД (квитанция о приеме)", document.Id);
                originalDocument.updateDocExtState(originalDocument.extState);
                if (origTrebDoc != null)
                {
                    // The request's state becomes ANSWER only when the FZ229 AutoMarkAnsweredTreb
                    // setting is on (default off) and the sent file is an ON_DOCNPNO_ one.
                    if (engine.getBoolSetting("FZ229", "AutoMarkAnsweredTreb", false))
                    {
                        if (origIsVerap)
                        {
                            origTrebDoc.updateDocExtState("ANSWER");
                        }
                    }
                    // The request's history note depends on the sent file's prefix; other prefixes
                    // add no note.
                    if (origIsVerap)
                    {
                        origTrebDoc.addDocHistoryItem("INFO", "MAIL", "Ответная опись загружена в ЭОД (квитанция о приеме)", document.Id);
                    }
                    else if (origIsZvrap)
                    {
                        origTrebDoc.addDocHistoryItem("INFO", "MAIL", "Уведомление о невозможности предоставления загружено в ЭОД (квитанция о приеме)", document.Id);
                    }
                    else
                    {
                        // пока только для ответной описи и уведомления о невозможности предоставления документов расширенный статус проставляем
                    }
                }
            }
            else if (mainUniDocument.DocTypeCode == "07")
            {
                originalDocument.extState = "REJECTED";
                originalDocument.addDocHistoryItem("WARN", "MAIL", "Документ отвергнут", document.Id);
                originalDocument.updateDocExtState(originalDocument.extState);
                if (origTrebDoc != null)
                {                   
                    // Unlike code 06, ANSWER_REJECTED is applied through the priority function
                    // whatever the sent file's prefix.
                    origTrebDoc.updateExtStateByPriority("ANSWER_REJECTED", getStatePriority, true);
                    if (origIsVerap)
                    {
                        origTrebDoc.addDocHistoryItem("WARN", "MAIL", "Ответная опись отвергнута", document.Id);
                    }
                    else if (origIsZvrap)
                    {
                        origTrebDoc.addDocHistoryItem("WARN", "MAIL", "Уведомление о невозможности предоставления отвергнуто", document.Id);
                    }
                    else
                    {
                        // пока только для ответной описи и уведомления о невозможности предоставления документов расширенный статус проставляем
                    }
                }
            }           
        }

        override protected void checkMainFileXml(UniFormDocument uniDoc)
        {
            // Chooses the XSD used by base.checkMainFileXml: KV_ON_XSD for receipts, UO_ON_XSD for
            // refusals, and an empty name for anything else.
            if (uniDoc.DocType == "квитанцияОПриеме")
            {
                mainIncomingDocXsdFileName = KV_ON_XSD;
            }
            else if (uniDoc.DocType == "уведомлениеОбОтказе")
            {
                mainIncomingDocXsdFileName = UO_ON_XSD;
            }
            else mainIncomingDocXsdFileName = "";
            base.checkMainFileXml(uniDoc);
        }

    }
}
