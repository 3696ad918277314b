using System;
using Courier.NET.engine;
using Courier.NET.VisualComponents;
using MelveLin.engine;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.BankGarant
{
	/// <summary>
	/// Уведомление о выдаче банковской гарантии (КНД 1114315, формат 5.01), создаваемое CreateBGDocPlugin:
	/// номера уведомления, гарантии и договора о гарантии (СвГар), которые читают MNSBankGarantParser и
	/// импорт уведомления.
	/// </summary>
	[CourierDocForm]
	public class BGUvedForm : Doc534Form
	{
		protected CourierLabeledEdit uvedEdit, garEdit, dogEdit;

		public BGUvedForm()
		{
			DocType = "FVBG534";
			if (GenericPluginsManager.pluginsLoadingInProgress) return;
			DocCode = "1114315";
			DocVersion = "5.01";
			FilePrefix = "VO_FVBG";
			ContentTag = "СвГар";
			Text = "Уведомление о выдаче банковской гарантии";
			uvedEdit = addEdit("NomUved", "НомУвед", "Номер уведомления", "^.{1,50}$", true);
			garEdit = addEdit("NomGar", "НомГар", "Номер банковской гарантии", "^.{1,50}$", true);
			dogEdit = addEdit("NomDogGar", "НомДогГар", "Номер договора о гарантии", "^.{1,50}$", true);
		}

		protected override void onOKPressed()
		{
			base.onOKPressed();
			Description = "Уведомление о выдаче б/г № " + garEdit.Text.Trim();
		}
	}
}
