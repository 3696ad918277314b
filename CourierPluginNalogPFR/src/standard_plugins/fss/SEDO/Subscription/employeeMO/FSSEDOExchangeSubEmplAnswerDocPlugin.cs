using Courier.NET.engine;
using MelveLin.util;
using Courier.NET.DB;
using ICSharpCode.SharpZipLib.Zip;
using MelveLin.GUI;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.Subscription.insurerMO;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Subscription.employeeMO
{
    /// <summary>
    /// Ответ на подписку/отписку работников страхователя
    /// </summary>
    public class FSSEDOExchangeSubEmplAnswerDocPlugin : FSSEDOExchangeSubInsAnswerDocPlugin
    {
        /// <summary>
        /// Same processing as the employer answer; only the code and the wording differ.
        /// </summary>
        protected override void init()
        {
            base.init();
            code = "13"; // вид документа - Ответное сообщение потоков
            originalDocNeeded = true; // этот вид документа не может жить без ответного документа для сопоставления
            // Fills the history text, for example "подтверждение подписки/отписки работников".
            subscrPerson = "работников";
        }
    }
}
