using Courier.NET.engine;
using Courier.NET.GUI;
using MelveLin.engine;

namespace Courier.NET.standard_actions
{
	/// <summary>
	/// Действие ORG_CARD: карточка текущей организации; на ее вкладке "Абоненты" открываются
	/// карточки абонентов базы и добавляются новые абоненты
	/// </summary>
	[Plugin]
	public class OrganizationCardPlugin : IActionPlugin
	{
		public bool execute(GenericArmEngine engine, string parameter)
		{
			CourierEngine ce = engine as CourierEngine;
			if (ce == null || ce.LocalOrganization == null)
				return false;
			if (!EditAbonentForm.editAbonent(ce, ce.LocalOrganization))
				return false;
			if (CourierGUI.Instance != null)
				CourierGUI.Instance.updateMainFormCaption();
			return true;
		}
	}
}
