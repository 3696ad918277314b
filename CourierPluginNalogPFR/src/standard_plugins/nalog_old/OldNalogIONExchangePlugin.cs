/*
 * Handles incoming replies to information requests (ION). It records each reply in the original
 * request's history, marks that request ACCEPTED, and asks for a confirmation, built by the
 * inherited overload with ION notice names.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.standard_plugins.nalog_old;

namespace CourierPluginNalogPFR.standard_plugins.nalog_old
{
    public class OldNalogIONExchangePlugin : OldNalogIncomingExchangePlugin
    {
        protected override void init()
        {
            docType = DOCTYPE_NALOG_IN;
            code = NO_ION_X_TAX_TYPE;
            isConfirmationNeeded = true;
            signSuffix = ".nlp.sgn";
        }
                
        protected override void updateRelatedDocState()
        {
            // Without a linked original, nothing is recorded.
            if (!document.relatedOriginalDocId.HasValue) return;
            CourierDocument odoc = new CourierDocument();
            odoc.getById(document.relatedOriginalDocId.Value);
            odoc.addDocHistoryItem("INFO", "MAIL", "Получен ответ по ИОН - " + document.description, document.Id);
            // States beginning with EOD_ are left as they are, so ACCEPTED never overwrites an EOD
            // outcome; the history entry above is still written.
            if (!string.IsNullOrEmpty(odoc.extState) && odoc.extState.StartsWith("EOD_")) return;
            odoc.updateDocExtState("ACCEPTED");

        }

        protected override CourierDocument createConfirmation(CourierDocument originalDoc)
        {
            //NO: Подтверждение ИОН
            char firstChar = document.filename.ToUpper()[0];
            // The confirmation is named after the incoming file plus .nlp. Its subject is the ION
            // notice prefix plus the file name, and .nlp.sgn is the signature suffix.
            return createConfirmation(NO_ION_UVED_SUBJECT_PREFIX + document.filename, document.filename + ".nlp", ".nlp.sgn", NO_ION_UVED_X_TAX_TYPE);
        }
    }
}
