/*
 * Handles the tax authority's rejection notice in the taxpayer-letter exchange. init marks it as a
 * service message that needs a confirmation, and isMainDoc picks the document whose DocType equals
 * mainDocType. checkMainFileXml chooses the schema before the base check runs, and
 * updateOriginalDocState marks the original letter rejected. The confirmation gets doc type 02_06
 * and container fields 02/06, which are the values ExchangeNPLetterOtkazConfirm registers.
 */
using System;
using MelveLin.transport;
using Courier.NET.DB;
using Courier.NET;
using Courier.NET.engine;
using MelveLin.GUI;
using Courier.NET.GUI;
using System.Windows.Forms;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.NpLetter
{
    /// <summary>
    /// Ответ НО об отказе в приеме ОНП
    /// </summary>
    [CourierDocPluginAttribute()]
    public class ExchangeNpLetterNOCheckResult534 : ExchangeNpLetterDocPlugin
    {
        protected override void init()
        {
            base.init();

            docType = DOCTYPE534_IN_OUT;
            code = "02_04";

            mainDocType = "уведомлениеОбОтказе";
            mainDocTypeCode = "07";

            isServiceMsg = true;
            isConfirmationNeeded = true;
        }
        protected override bool isMainDoc(UniFormDocument uniDoc)
        {
            // Exact, case-sensitive match against mainDocType, so a subclass that changes
            // mainDocType in init also changes which document counts as main.
            return uniDoc.DocType.Equals(mainDocType);
        }
        
        protected override void initConfirmationDoc(CourierDocument confirmationDoc)
        {
            confirmationDoc.setDocType(DOCTYPE534_IN_OUT, "02_06");
        }
        protected override void initConfirmationContainer(UniFormatContainer container)
        {
            container.ExchangeType = "ОбращениеНП";
            container.ExchangeTypeCode = "02";
            container.TransactionType = "ИзвещениеРезультатПриемаНП";
            container.TransactionTypeCode = "06";
        }

        protected override void updateOriginalDocState()
        {
            // Only a main document with code 07 changes the original; any other code leaves its
            // state untouched. The history entry stores the incoming document's Id.
            if ( mainUniDocument.DocTypeCode == "07" )
            {
                // Ставим статус соответствующих документов
                originalDocument.extState = "REJECTED";
                originalDocument.addDocHistoryItem("WARN", "MAIL", "Обращение НП отвергнуто", document.Id);
                originalDocument.updateDocExtState(originalDocument.extState);
            }
        }


        protected override void checkMainFileXml(UniFormDocument uniDoc)
        {
            // This tests the DocType literal rather than mainDocType. Any other type clears the
            // schema name before the base check, which replaces whatever init assigned.
            if (uniDoc.DocType == "уведомлениеОбОтказе")
            {
                mainIncomingDocXsdFileName = UO_ON_XSD;
            }
            else
                mainIncomingDocXsdFileName = "";

            base.checkMainFileXml(uniDoc);
        }
    }
}
