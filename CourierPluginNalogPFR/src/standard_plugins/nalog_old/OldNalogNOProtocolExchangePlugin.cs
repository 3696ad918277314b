/*
 * Handles incoming tax-office protocols. init registers the plugin for incoming tax documents with
 * the protocol code and turns confirmation on. updateRelatedDocState records the protocol on the
 * original document and sets that document's state. createConfirmation builds the reply through
 * the base overload.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using Courier.NET.standard_plugins.nalog_old;

namespace CourierPluginNalogPFR.standard_plugins.nalog_old
{
    [CourierDocPluginAttribute]
    public class OldNalogNOProtocolExchangePlugin : OldNalogIncomingExchangePlugin
    {
        protected override void init()
        {
            docType = DOCTYPE_NALOG_IN;
            code = NO_PROTOCOL_X_TAX_TYPE;
            isConfirmationNeeded = true;
            addTextContentInXmlContent = true;
        }

        /// <summary>
        /// Any description containing "НЕ принят" counts as rejection; an EOD_ state on the
        /// original is never overwritten.
        /// </summary>
        protected override void updateRelatedDocState()
        {
            // Without an original id nothing is logged or changed, and no warning is added.
            if (!document.relatedOriginalDocId.HasValue) return;
            CourierDocument origDoc = new CourierDocument();
            origDoc.getById(document.relatedOriginalDocId.Value);
            // Contains is case-sensitive, so a lowercase "не принят" counts as success.
            bool success = !document.description.Contains("НЕ принят");
            origDoc.addDocHistoryItem(success ? "INFO" : "WARN", "MAIL", "Получен протокол - " + document.description, document.Id);
            // History is written before this check, so the protocol is recorded even when the
            // state is kept.
            if (!string.IsNullOrEmpty(origDoc.extState) && origDoc.extState.StartsWith("EOD_")) return;
            origDoc.updateDocExtState(success ? "ACCEPTED" : "REJECTED");
        }
        
        protected override CourierDocument createConfirmation(CourierDocument originalDoc)
        {
            // Upper-casing makes only the prefix check case-insensitive; the unchanged name goes
            // into the subject and file name.
            string filenameUC = document.filename.ToUpper();
            string signSuffixC = ".nlp";
            //для исходящих ответов ФНС не добавляем
            if (filenameUC.StartsWith("NP_NO_")) {
                // For NP_NO_ names the confirmation reuses the file name unchanged.
                signSuffixC = "";
            }            
            return createConfirmation(NO_PROTOCOL_UVED_SUBJECT_PREFIX + document.filename, 
                document.filename + signSuffixC, ".nlp.sgn", NO_PROTOCOL_UVED_X_TAX_TYPE);

        }

    }
}
