/*
 * Runs one mailbox check across several exchange actions in a fixed order: FNSHttpExchangeAction,
 * then an optional action looked up by name, then RosstatHttpPortalExchangeAction when the
 * RSParams/HttpPortal setting is on, then PfrCscpExchangeAction. A static flag on
 * StandardExchangeAction keeps a second run from starting while one is active. The result messages
 * of all steps are gathered into one text and shown as a single tray notification.
 */
using Courier.NET.engine;
using Courier.NET.standard_actions;
using MelveLin.engine;
using Courier.NET.DB;
using Courier.NET;
using MelveLin;
using MelveLin.GUI;
using System.Windows.Forms;

namespace CourierPluginNalogPFR.standard_actions {
    /// <summary>
    /// Выполняет обмен сообщениями с учетом всех транспортов из конфигурации Курьера
    /// Аргументы: нет
    /// </summary>
	[Plugin]
	public class CheckMailboxesActionPlugin:IActionPluginExt {
		public bool execute(GenericArmEngine engine, string parameter) {
			return execute(engine as CourierEngine, parameter);
		}
    	/// <summary>
    	/// Выполняет обмен с учетом всех транспортов
    	/// </summary>
		public bool execute(CourierEngine engine, string parameter) {
			StandardExchangeAction exAction=null;
			
			// A run already in progress makes this call do nothing, and it still reports true.
			if(StandardExchangeAction.IsExchangeActive) return true;
			
			// The flag is reset after all transports finish, and also when one of them throws,
			// so later exchanges are not blocked.
			StandardExchangeAction.IsExchangeActive=true;

            // msg collects each step's non-empty result line. success is ANDed over the FNS,
            // Rosstat and PFR results, so one failure marks the whole notification as an error.
            string msg = "";
			bool success=true;
            try {

            exAction = new FNSHttpExchangeAction();
            exAction.dontHangUpModem = true;
			success&=exAction.execute(engine, "CHECKMAIL");
			if (!string.IsNullOrEmpty(exAction.checkMailBoxResultMsg)) msg += exAction.checkMailBoxResultMsg + "\r\n";

            // This step is optional and is skipped when the lookup gives null. Its return value is
            // not folded into success.
            exAction = (StandardMailExchangeAction)engine.PluginsManager.getActionPlugin("CourierPluginSverka.actions.SverkaHttpExchangeAction");
            if (exAction!=null) {
                exAction.dontHangUpModem = true;
                exAction.execute(engine, "CHECKMAIL");
                if (!string.IsNullOrEmpty(exAction.checkMailBoxResultMsg)) msg += exAction.checkMailBoxResultMsg + "\r\n";
            }

            bool httpPortal = engine.getBoolSetting("RSParams", "HttpPortal", false);
			if (httpPortal) {
				exAction = new RosstatHttpPortalExchangeAction();
				success &= exAction.execute(engine, "CHECKMAIL");
				if (!string.IsNullOrEmpty(exAction.checkMailBoxResultMsg)) msg += exAction.checkMailBoxResultMsg + "\r\n";
			}

            exAction = new PfrCscpExchangeAction();
            exAction.dontHangUpModem = true;
			success&=exAction.execute(engine, "CHECKMAIL");
			if (!string.IsNullOrEmpty(exAction.checkMailBoxResultMsg)) msg += exAction.checkMailBoxResultMsg + "\r\n";
            } finally {
            StandardExchangeAction.IsExchangeActive=false;
            }

            if (!string.IsNullOrEmpty(msg)) StandardExchangeAction.showTrayIconInfo(msg, !success);

			// Returns true whatever the exchange steps reported.
			return true;
		}

		public bool isAvailableInCurrentMode() {
			return true;
		}

	}
}
