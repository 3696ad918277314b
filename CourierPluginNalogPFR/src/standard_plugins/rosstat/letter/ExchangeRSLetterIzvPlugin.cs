/*
 * Configures one kind of incoming document through overrides alone. init fills the type, code and
 * exchange fields, and every incoming document of this kind gets the same fixed description
 * whatever the container holds.
 */
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.util;
using System.Windows.Forms;
using MelveLin.GUI;
using MelveLin.transport;

namespace CourierPluginNalogPFR.standard_plugins.rosstat.letter
{
    /// <summary>
    /// Incoming notice that the office received a respondent letter, exchange 1, transaction 2. It
    /// is handled as a service message.
    /// </summary>
    [CourierDocPluginAttribute]
    public class ExchangeRSLetterIzvPlugin : ExchangeRSDocPlugin
    {
        #region Инит и прием

        protected override void init()
        {
            docType = RSDocPlugin.RS_TYPE_PREFIX;
            // The code repeats exchangeTypeCode and transactionTypeCode below, joined by an
            // underscore.
            code = "1_2";
            mainDocType = "извещениеОПолучении";
            mainDocContentType = "xml";
            exchangeType = "письмоРеспондент";
            exchangeTypeCode = "1";
			transactionType = "извещение";
            transactionTypeCode = "2";
            isServiceMsg = true;
        }

        /// <summary>
        /// The container is never read, so every notice gets identical text.
        /// </summary>
        protected override string generateDescriptionForIncoming(UniFormatContainer container)
        {
            return "Извещение ОГС о получении письма респондента";
        }
        #endregion
    }
}
