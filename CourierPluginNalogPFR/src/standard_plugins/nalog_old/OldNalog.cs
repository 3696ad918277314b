/*
 * Plugins for the older tax-office exchange. Each class marked CourierDocPlugin binds a document
 * type in init, and incoming ones also bind a code, then overrides hooks that its base class
 * calls. Incoming receipts, extracts and protocols load the original outgoing document through
 * relatedOriginalDocId, add a history entry to it and may move its extState among CONFIRMED,
 * DELIVERED and ACCEPTED. The confirmation type has edit, exchange and sign plugins that share
 * DOCTYPE_NALOG_CONFIRMATION, and the ZIV type has exchange and sign plugins.
 */
using System;
using System.Text;

using Courier.NET.DB;
using System.IO;
using Courier.NET.engine;
using MelveLin.engine;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.standard_plugins.nalog_old;
using CourierPluginNalogPFR.standard_plugins.nalog;
using System.Security.Cryptography.X509Certificates;
using Courier.NET.VisualComponents;


namespace CourierPluginNalogPFR.standard_plugins.nalog_old
{
    /// <summary>
    /// Handles an incoming tax-office receipt that is a service message. Its text content is not
    /// copied into the XML content.
    /// </summary>
    [CourierDocPlugin]
    public class OldNalogNORcptExchangePlugin : OldNalogIncomingExchangePlugin
    {
        protected override void init()
        {
            docType = DOCTYPE_NALOG_IN;
            code = NO_KVIT_X_TAX_TYPE;
            addTextContentInXmlContent = false;
            isServiceMessage = true;
        }

        /// <summary>
        /// Does nothing when the receipt is not linked to an original document.
        /// </summary>
        protected override void updateRelatedDocState()
        {
            if (!document.relatedOriginalDocId.HasValue)
                return;

            CourierDocument data = new CourierDocument();
            data.getById(document.relatedOriginalDocId.Value);
            
            // Only an empty or CONFIRMED state is overwritten, so a SOED receipt's CONFIRMED gives
            // way to this receipt but a later state is kept.
            if (string.IsNullOrEmpty(data.extState) || data.extState.Equals("CONFIRMED"))
            {

                // The file name is upper-cased before its first letter is checked, so "t..." and
                // "T..." both lead to ACCEPTED; any other letter leads to DELIVERED.
                char ch = document.filename.ToUpper()[0];
                if (ch == 'T' || ch == 'D')
                    data.extState = "ACCEPTED";
                else data.extState = "DELIVERED";
                data.update();
            }
            // The history entry is added even when the state was left unchanged.
            data.addDocHistoryItem("INFO", "MAIL", "Получена квитанция ИФНС - " + document.description, document.Id);
        }
    }

    /// <summary>
    /// Edit and view plugin for confirmation documents. The first letter of the file name picks the
    /// extension and whether the document can be viewed.
    /// </summary>
    [CourierDocPlugin]
    public class OldNalogNPConfirmEditPlugin : EditNalogDocPlugin
    {
        protected override void init()
        {
            docType = OldNalogNPConfirmExchangePlugin.DOCTYPE_NALOG_CONFIRMATION;
        }
        /// <summary>
        /// The checks here are case-sensitive, unlike the upper-cased check in the receipt plugin;
        /// names starting with anything other than "T" or "D" fall back to the base extension.
        /// </summary>
        protected override string getExtension()
        {

            if (document.filename.StartsWith("T")) //(<имя файла> = «T» + <рег. № ФНС России>.txt) 
                return ".txt";
            else if (document.filename.StartsWith("D")) //(<имя файла> = «D» + <рег. № ФНС России>.doc)
                return ".doc";

            return base.getExtension();
        }

        public override void view()
        {
            if (document.filename.StartsWith("T") || document.filename.StartsWith("D")) //Формат N 8 Технические ответы при информировании о не доставке сообщения адресату - TxxxxRRKV.DOC
                base.view();
            else GenericArmGUI.getInstance().showMessage("Данные технические сообщения не предназначены для просмотра.");
        }
        
    }

    /// <summary>
    /// Exchange plugin for confirmation documents. No info file is produced for them.
    /// </summary>
    [CourierDocPlugin]
    public class OldNalogNPConfirmExchangePlugin : OldNalogExchangePlugin
    {
        public const string DOCTYPE_NALOG_CONFIRMATION = "NALOG-CONFIRMATION";

        /// <summary>
        /// When set, this overrides the message subject, which otherwise comes from the document
        /// description.
        /// </summary>
        public string confirmationSubject;
        public string xTaxType;

        protected override void init()
        {
            docType = DOCTYPE_NALOG_CONFIRMATION;
            isInfoFileNeeded = false;
        }

        public override string generateMsgSubject()
        {
            if (confirmationSubject != null)
                return confirmationSubject;

            return document.description;
        }

        /// <summary>
        /// Takes document.Code the first time xTaxType is null or empty, then keeps returning the
        /// stored value.
        /// </summary>
        protected override string getTaxType()
        {
            if (string.IsNullOrEmpty(xTaxType))
                xTaxType = document.Code;

            return xTaxType;
        }
    }

    /// <summary>
    /// Signs confirmation documents and stores each signature as a database row.
    /// </summary>
    [CourierDocPlugin]
    public class OldNalogNPConfirmSignPlugin : OldSignPlugin
    {

        protected override void init()
        {
            this.docType = OldNalogNPConfirmExchangePlugin.DOCTYPE_NALOG_CONFIRMATION;
        }

        /// <summary>
        /// The signed bytes come from the two-argument signFile overload; the row also gets the
        /// certificate's sign rights, thumbprint and owner name, plus the document, attachment and
        /// related-document ids.
        /// </summary>
        protected override void signFile(CourierCert courierCert, X509Certificate2 cert, byte[] docContent, int? attId)
        {
            CourierSignature sign = new CourierSignature(engine.getDBConnection());
            sign.Flags = courierCert.SignRights;
            sign.File = signFile(docContent, cert);
            sign.CertThumbprint = cert.Thumbprint;
            sign.DocId = document.Id;
            sign.AttId = attId;
            sign.RelatedDocId = document.relatedDocId;
            sign.FIO = courierCert.OwnerFIO;
            sign.insert();
        }

    }

    /// <summary>
    /// Handles an incoming SOED receipt. It needs a confirmation sent back and is a service
    /// message.
    /// </summary>
    [CourierDocPlugin]
    public class OldNalogSOEDRcptExchangePlugin : OldNalogIncomingExchangePlugin
    {
        protected override void init()
        {
            docType = DOCTYPE_NALOG_IN;
            code = SOED_KVIT_X_TAX_TYPE;
            isConfirmationNeeded = true;
            isServiceMessage = true;
        }

        protected override void updateRelatedDocState()
        {
            if (!document.relatedOriginalDocId.HasValue)
                return;

            CourierDocument data = new CourierDocument();
            data.getById(document.relatedOriginalDocId.Value);

            byte[] contents = mainFile.Content;
            // The receipt text is decoded as Windows code page 1251 so the Cyrillic "в" in the
            // date matches the parse pattern.
            string contentstr = Encoding.GetEncoding(1251).GetString(contents);

            // The date takes the 21 characters right after the first CRLF: 10 for dd.MM.yyyy, 3
            // for " в " and 8 for HH:mm:ss. If there is no CRLF, IndexOf gives -1 and the read
            // starts at index 1.
            string datestr = contentstr.Substring(contentstr.IndexOf("\r\n") + 2, 21);
            data.confirmDate = DateTime.ParseExact(datestr, "dd.MM.yyyy в HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            // confirmDate is always overwritten, but extState becomes CONFIRMED only while it is
            // still empty.
            if (string.IsNullOrEmpty(data.extState))
                data.extState = "CONFIRMED";

            data.update();
            data.addDocHistoryItem("INFO", "MAIL", "Получена квитанция СОЭД [" + data.confirmDate + "] - " + document.description, document.Id);
        }

    }


    /// <summary>
    /// Outgoing ZIV request. Its tax type is fixed, and its subject is the ZIV prefix followed by
    /// the file name.
    /// </summary>
    [CourierDocPlugin]
    public class OldNalogZIVExchangePlugin : OldNalogExchangePlugin
    {
        protected override void init()
        {
            docType = "ZIV";
        }

        protected override string getTaxType()
        {
            return ZIV_X_TAX_TYPE;
        }

        public override string generateMsgSubject()
        {
            return ZIV_SUBJECT_PREFIX + document.filename;
        }

    }

    /// <summary>
    /// Handles an incoming extract for a ZIV request. It needs a confirmation sent back.
    /// </summary>
    [CourierDocPlugin]
    public class OldNalogZIVExtractExchangePlugin : OldNalogIncomingExchangePlugin
    {
        protected override void init()
        {
            docType = DOCTYPE_NALOG_IN;
            code = NO_ZIV_IV_X_TAX_TYPE;
            isConfirmationNeeded = true;
            addTextContentInXmlContent = false;
        }

        protected override void updateRelatedDocState()
        {
            if (!document.relatedOriginalDocId.HasValue)
                return;

            CourierDocument data = new CourierDocument();
            data.getById(document.relatedOriginalDocId.Value);

            data.addDocHistoryItem("INFO", "MAIL", "Получена выписка - " + document.description, document.Id);
            // The history entry is written first; a state starting with "EOD_" is then kept, and
            // any other state becomes ACCEPTED.
            if (!string.IsNullOrEmpty(data.extState) && data.extState.StartsWith("EOD_"))
                return;

            data.updateDocExtState("ACCEPTED");
        }

        protected override CourierDocument createConfirmation(CourierDocument originalDoc)
        {
            string origDoc = document.filename.ToUpper();

            string lp = ".nlp";
            // ".nlp" is appended to the confirmation file name unless the upper-cased name starts
            // with "NP_NO_". For example, "abc" becomes "abc.nlp", while "np_no_x" keeps its name.
            if (origDoc.StartsWith("NP_NO_")) {            
                lp = "";
            }
            return createConfirmation(ZIV_IV_ACK_SUBJECT_PREFIX + document.filename, document.filename + lp, ".nlp.sgn",ZIV_IV_ACK_X_TAX_TYPE);
        }

    }

    /// <summary>
    /// Handles an incoming protocol. Its text is added to the XML content, and no confirmation is
    /// sent back.
    /// </summary>
    [CourierDocPlugin]
    public class OldNalogZIVProtocolExchangePlugin : OldNalogIncomingExchangePlugin
    {
        protected override void init()
        {
            docType = DOCTYPE_NALOG_IN;
            code = NO_ZIV_P_X_TAX_TYPE;
            isConfirmationNeeded = false;
            addTextContentInXmlContent = true;
        }

        /// <summary>
        /// Only records a history entry on the original document and leaves its state unchanged.
        /// </summary>
        protected override void updateRelatedDocState()
        {
            if (!document.relatedOriginalDocId.HasValue)
                return;

            CourierDocument data = new CourierDocument();
            data.getById(document.relatedOriginalDocId.Value);

            data.addDocHistoryItem("INFO", "MAIL", "Получен протокол ЭОД - " + document.description, document.Id);
        }

    }


    /// <summary>
    /// Sign plugin for ZIV documents, using the base signing unchanged.
    /// </summary>
    [CourierDocPlugin]
    public class OldNalogZIVSignPlugin : OldSignPlugin
    {
        protected override void init()
        {
            this.docType = "ZIV";
        }

    }



}
