/*
 * Exchange plugin for the receipt notice in the OGS letter exchange. Its code "2_3" is the
 * exchange type code "2" joined to the transaction code "3" by an underscore. The document type is
 * the bare Rosstat prefix, and the main document is XML.
 */
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.util;
using System.Windows.Forms;
using MelveLin.GUI;
using MelveLin.transport;

namespace CourierPluginNalogPFR.standard_plugins.rosstat.letterOGS
{
    [CourierDocPluginAttribute]
    public class ExchangeLetterOGSIzvPlugin : ExchangeRSDocPlugin
    {
        #region Инит и прием

        protected override void init()
        {
            docType = RSDocPlugin.RS_TYPE_PREFIX;
            code = "2_3";
            mainDocType = "извещениеОПолучении";
            mainDocContentType = "xml";
            exchangeType = "письмоОГС";
            exchangeTypeCode = "2";
            transactionType = "извещение";
            transactionTypeCode = "3";
            isServiceMsg = false;
        }

        #endregion
    }
}
