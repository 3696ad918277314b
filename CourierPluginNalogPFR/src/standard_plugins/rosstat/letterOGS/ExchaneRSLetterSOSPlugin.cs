/*
 * Adapts the parent letter-exchange plugin to special-operator letters. It overrides the code and
 * the confirmation and signature requirements, and gives every incoming letter one fixed
 * description.
 */
using Courier.NET.engine;
using MelveLin.util;
using Courier.NET.DB;
using System.Windows.Forms;
using MelveLin.GUI;
using MelveLin.transport;

namespace CourierPluginNalogPFR.standard_plugins.rosstat.letterOGS
{
    /// <summary>
    /// Letter from the special operator, exchange code 0_1, which must be confirmed.
    /// </summary>
    [CourierDocPluginAttribute]
    public class ExchaneRSLetterSOSPlugin : ExchangeRSLetterOGSPlugin
    {
        #region Переопределение методов

        protected override void init()
        {
            // Calling base.init first lets the parent fill the remaining fields, and the lines
            // after it then replace the code and these two settings.
            base.init();
            code = "0_1";
            isConfirmationNeeded = true;
            requiredSignFlags = RSSignDocPlugin.REQUIRED_OPERATOR_SIGN_FLAGS;
        }

        protected override string generateDescriptionForIncoming(UniFormatContainer container)
        {
            return "Письмо Спецоператора";
        }
        #endregion
    }
}
