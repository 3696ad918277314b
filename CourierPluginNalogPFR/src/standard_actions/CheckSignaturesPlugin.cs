/*
 * Verifies the signatures of the engine's current document while a new ChooseOrgLoginForm is held
 * in a using block, so that form is disposed once the check returns or throws; the check's result
 * is not inspected and true is returned.
 */
using MelveLin.engine;
using Courier.NET;
using Courier.NET.engine;
using System.Windows.Forms;

namespace CourierPluginNalogPFR.standard_actions {
    /// <summary>
    /// Плагин проверки ЭЦП
    /// </summary>
    [Plugin]
    public class CheckSignaturesPlugin : IActionPlugin {
        public bool execute(GenericArmEngine engine, string parameter) {
            return execute(engine as CourierEngine, parameter);
        }

        /// <summary>
        /// Выполняет верификацию подписей документа
        /// </summary>
        public bool execute(CourierEngine engine, string parameter)
        {
            using (new ChooseOrgLoginForm()) {
                engine.checkCurrentDocSignatures();

                return true;
            }
        }

    }
}
