/*
 * Sets up the plugin for the taxpayer's confirmation of receiving a receipt notice. In init it
 * keeps the base defaults, then sets the shared in/out document type, codes 06_11 and 11, and
 * marks the message as a service message that needs no confirmation. It ties the message to main
 * document code 08, which is checked against the IZ_ON schema.
 */
using System.Windows.Forms;
using MelveLin.util;
using Courier.NET.engine;
using Courier.NET.DB;

using CourierPluginNalogPFR.standard_plugins.nalog534.ION;
using CourierPluginNalogPFR;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ION    //Подтверждение получения Извещения о получении
{
    [CourierDocPlugin]
    public class ExchangeIONSosDeliveryCnfrmNp : ExchangeIonDocPlugin534
    {
        protected override void init()
        {
            base.init();
            this.docType = ExchangeIonDocPlugin534.DOCTYPE534_IN_OUT;
            this.code = "06_11";
            this.transactionType = "ИзвещениеПодтверждениеНП";
            this.transactionTypeCode = "11";
            this.isServiceMsg = true;
            this.isConfirmationNeeded = false;
            this.mainDocType = "извещениеОПолучении";
            this.mainDocTypeCode = "08";
            this.mainIncomingDocXsdFileName = ExchangeIonDocPlugin534.IZ_ON_XSD;
        }

        
    }
}
