/*
 * Two incoming plugins for the result of checking a bank-guarantee file.
 * ExchangeBGNOCheckResult534 handles code 11_04, whose main document is either an acceptance
 * receipt or a refusal notice. It validates that document against the matching XSD, marks the
 * original document ACCEPTED or REJECTED, and replies with a confirmation typed 11_06.
 * ExchangeBGNOCheckResult534Cnfrm is set up for that 11_06 confirmation as a service message.
 */
using System;
using System.Windows.Forms;

using Courier.NET.GUI;
using Courier.NET.DB;
using Courier.NET.engine;

using MelveLin;
using MelveLin.mns;
using MelveLin.engine;
using MelveLin.util;
using MelveLin.GUI;
using MelveLin.transport;
using CourierPluginNalogPFR.Utils;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.BankGarant
{
    [CourierDocPlugin]
    public class ExchangeBGNOCheckResult534 : ExchangeBGIncomingDocPlugin534
    {
        protected override void init()
        {
            base.init();
            docType = DOCTYPE534_IN_OUT;
            code = "11_04";
            confirmationDocType = "извещениеОПолучении";
            confirmationDocTypeCode = "06";
            transactionTypeCode = "06";
            isServiceMsg = true;
            isConfirmationNeeded = true;
        }

        /// <summary>
        /// Only these two document types count as the main document of the container.
        /// </summary>
        protected override bool isMainDoc(UniFormDocument uniDoc)
        {
            return uniDoc.DocType.Equals("квитанцияОПриеме") ||
                uniDoc.DocType.Equals("уведомлениеОбОтказе");
        }

        protected override void initConfirmationDoc(CourierDocument confirmationDoc)
        {
            // "11_06" equals the code built in ExchangeBGNOCheckResult534Cnfrm.init from exchange
            // code 11 and transaction code 06.
            confirmationDoc.setDocType(DOCTYPE534_IN_OUT, "11_06");
        }

        protected override void initConfirmationContainer(UniFormatContainer container)
        {
            container.ExchangeType = "Уведомление";
            container.ExchangeTypeCode = "11";
            container.TransactionType = "ИзвещениеРезультатПриемаНП";
            container.TransactionTypeCode = "06";
        }

        protected override void updateOriginalDocState()
        {
            // Code 05 sets ACCEPTED and code 04 sets REJECTED, each with a history entry linked to
            // this incoming document; any other code leaves the original document unchanged.
            if (mainUniDocument.DocTypeCode == "05")
            {
                originalDocument.extState = "ACCEPTED";
                originalDocument.addDocHistoryItem("INFO", "MAIL", "Документ загружен в ЭОД (квитанция о приеме)",
                    document.Id);
                // extState is assigned first, and the same value is then passed to the update
                // call.
                originalDocument.updateDocExtState(originalDocument.extState);
            }
            else if (mainUniDocument.DocTypeCode == "04")
            {
                originalDocument.extState = "REJECTED";
                originalDocument.addDocHistoryItem("WARN", "MAIL", "Документ отвергнут",
                    document.Id);
                originalDocument.updateDocExtState(originalDocument.extState);
            }   
        }

        // просто устанавливаем тип XSD-мапы для проверки уведомления/квитанции
        protected override void checkMainFileXml(UniFormDocument uniDoc)
        {
            // The XSD name must be chosen before base.checkMainFileXml runs; any other document
            // type gets an empty name.
            if(uniDoc.DocType == "квитанцияОПриеме")
                this.mainIncomingDocXsdFileName = KV_ON_XSD;
            else if (uniDoc.DocType == "уведомлениеОбОтказе")
                this.mainIncomingDocXsdFileName = UO_ON_XSD;
            else
                this.mainIncomingDocXsdFileName = "";

            base.checkMainFileXml(uniDoc);
        }
    }

    [CourierDocPlugin]
    public class ExchangeBGNOCheckResult534Cnfrm : ExchangeBGIncomingDocPlugin534
    {
        protected override void init()
        {
            base.init();
            docType = DOCTYPE534_IN_OUT;
            exchangeType = "Уведомление";
            exchangeTypeCode = "11";
            transactionType = "ИзвещениеРезультатПриемаНП";
            transactionTypeCode = "06";
            // Built from the two codes: "11" + "_" + "06" gives "11_06".
            code = exchangeTypeCode + "_" + transactionTypeCode;
            mainDocType = "извещениеОПолучении";
            mainDocTypeCode = "06";
            isServiceMsg = true;
        }
    }
}
