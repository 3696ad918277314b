/*
 * Manual check action for a local organization of type "КлиентФСС". It prompts for an ELN number
 * and a SNILS, calls getELNPrivateData through the configured FSSELNGateway, and shows the request
 * id, status and message.
 */
using Courier.NET.GUI;
using MelveLin.engine;
using Courier.NET.engine;
using MelveLin.GUI;
using CourierPluginNalogPFR.standard_plugins.fss.FSSELN.util;
using Courier.NET.DB;

namespace CourierPluginNalogPFR.standard_actions
{
	[Plugin]
	public class FSSELNTestAction : IActionPluginExt
	{
		public bool isAvailableInCurrentMode()
		{
			return CourierEngine.Instance.LocalOrganization.type == "КлиентФСС";
		}

		public bool execute(GenericArmEngine engine, string parameter)
		{
			CourierGUI GUI = CourierGUI.Instance;
			CourierAbonent org = (engine as CourierEngine).LocalOrganization;
			// Repeats the availability check, because execute does not depend on
			// isAvailableInCurrentMode being called first.
			if (org.type != "КлиентФСС")
			{
				GUI.showWarningMessage("Данный пункт работает только для текущей организации");
				return false;
			}

			var elnGateway = CourierEngine.Instance.getSetting("FSS", "FSSELNGateway");
			var elnUtil = new FSSELNUtil(elnGateway, org, FSSELNUtil.getDefaultELNVersion());

			var elnNum = GenericArmGUI.getSimpleTextInputFromUser("Введите номер ЭЛН", "");
			var snils = GenericArmGUI.getSimpleTextInputFromUser("Введите СНИЛС", "");

			// Inputs are passed unchecked, so an empty entry still makes the request.
			var result = elnUtil.getELNPrivateData(elnNum, snils);
			GUI.showMessage(result.Request_ID + " " + result.Status + " " + result.Message);

			return true;
		}
	}
}
