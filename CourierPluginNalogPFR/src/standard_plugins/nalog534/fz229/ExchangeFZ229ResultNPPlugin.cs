/*
 * Exchange plugin for the result of accepting a taxpayer's documents. The two type codes set in
 * init combine into code 10_05. By default the main document is the acceptance receipt, with type
 * code 06. Before naming the attachment or building the message subject, fixDocType looks at the
 * document's file name; names starting with UO switch the main document to the refusal notice,
 * with code 05.
 */
using MelveLin.engine;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using Courier.NET.standard_actions;
using CourierPluginNalogPFR.standard_plugins.nalog;
using CourierPluginNalogPFR.standard_plugins.nalog534;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;
using CourierPluginNalogPFR.standard_plugins.nalog534.fz229;
using System;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.fz229
{
    [CourierDocPlugin]
    public class ExchangeFZ229ResultNPPlugin : ExchangeFZ229DocPlugin534
    {        
        public override string generateAttachmentName(CourierDocument doc)
        {
            fixDocType(doc);
            return base.generateAttachmentName(doc);
        }

        /// <summary>
        /// The switch goes one way only. Nothing here restores the receipt values, so they stay on
        /// refusal for this instance until init runs again.
        /// </summary>
        private void fixDocType(CourierDocument doc)
        {
            //Исправление для УНО, так как этот тип документа релевантен для обоих статусов   
            if (doc.filename.StartsWith("UO"))
            {
                //Особый случай - уведомление об отказе
                mainDocType = "уведомлениеОбОтказе";
                mainDocTypeCode = "05";
            }
        }

        public override string generateMsgSubject()
        {
            fixDocType(document);
            return base.generateMsgSubject();
        }
        protected override void init()
        {
            base.init();

            docType = DOCTYPE534_IN_OUT;
            exchangeTypeCode = "10";

            transactionType = "РезультатПриемаДокументНП";
            transactionTypeCode = "05"; //СпрРесПриемДок

            // With the codes above, code becomes "10_05".
            code = exchangeTypeCode + "_" + transactionTypeCode;

            mainDocType = "квитанцияОПриеме";
            mainDocTypeCode = "06";
        }
    }
}
