/*
 * Handles the incoming send-date confirmation (01_10), validated against PD_OTCH_XSD. After
 * successful base processing, the confirmation date is written to the originating document. The
 * original moves to CONFIRMED only if it has no state yet. The required reply gets document code
 * 01_11 and exchange/transaction codes 01/11.
 */
using System;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.util;
using System.Windows.Forms;
using MelveLin.transport;
using Courier.NET.GUI;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;

namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
    // Это ответное подтверждение на подтверждение от 5.31, tr_mreply_xxx.xml в 5.34  файл назы PD_OTCH
    [CourierDocPlugin]
    public class ExchangeSOSDeliveryCnfrm534 : ExchangeIncomingDocPlugin534
    {
        protected override void init()
        {
            docType = DOCTYPE534_IN_OUT;
            code = "01_10"; // получается, по строчкам файла СНАРУЖИ ДОКУМЕНТОВ каждый документ в файле это указывает
            mainDocType = "подтверждениеДатыОтправки"; //  он же confirmationDocTypeCode
            isServiceMsg = true;
            mainIncomingDocXsdFileName = PD_OTCH_XSD;
            isConfirmationNeeded = true;
        }

        public override bool processIncoming(UniFormatContainer container) // 5.34 это ответное подтверждение на подтверждение от 5.31, tr_mreply_xxx.xml файл назы PD_OTCH
        {
            bool success = base.processIncoming(container);
            if (success)
            {
                // The confirmation date is recorded only when base processing succeeded; a failure
                // returns false without touching it.
                setOriginDocConfirmationDate(container, "подтверждениеДатыОтправки");
            }
            return success;
        }

        protected override void initConfirmationDoc(CourierDocument confirmationDoc)
        {
            confirmationDoc.setDocType(DOCTYPE534_IN_OUT, "01_11"); // "Декларация", "11" = ИзвещениеПодтверждениеНП
        }

        protected override void updateOriginalDocState()
        {
            // Any existing state, such as DELIVERED or ACCEPTED, is left as is, so a late
            // confirmation never moves the document backward.
            if (String.IsNullOrEmpty(originalDocument.extState))
            {
                originalDocument.updateDocExtState("CONFIRMED");
            }
        }

        protected override void initConfirmationContainer(UniFormatContainer container)
        {
            container.ExchangeType = "Декларация";
            container.ExchangeTypeCode = "01";
            container.TransactionType = "ИзвещениеПодтверждениеНП";
            container.TransactionTypeCode = "11";
        }
    }
}
