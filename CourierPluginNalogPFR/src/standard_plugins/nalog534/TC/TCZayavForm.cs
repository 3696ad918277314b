using System;
using Courier.NET.engine;
using Courier.NET.VisualComponents;
using MelveLin.engine;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.TC
{
	/// <summary>
	/// Заявление о ввозе товаров и уплате косвенных налогов (КНД 1151088, формат 5.03), создаваемое
	/// CreateTCDocPlugin: номер и дата заявления (ЗаявВвоз). Номер - поле courierLabeledEditDocNumNp,
	/// из которого плагин берет заголовок НомерНП.
	/// </summary>
	[CourierDocForm]
	public class TCZayavForm : Doc534Form
	{
		protected CourierLabeledEdit numberEdit;
		protected CourierDatePicker datePicker;

		public TCZayavForm()
		{
			DocType = "TCZAYAV534";
			if (GenericPluginsManager.pluginsLoadingInProgress) return;
			DocCode = "1151088";
			DocVersion = "5.03";
			FilePrefix = "ON_ZVLRPOK";
			ContentTag = "ЗаявВвоз";
			Text = "Заявление о ввозе товаров и уплате косвенных налогов";
			numberEdit = addEdit("courierLabeledEditDocNumNp", "НомЗаяв", "Номер заявления", "^.{1,50}$", true);
			datePicker = addDate("DocDateNp", "ДатаЗаяв", "Дата заявления");
		}

		/// <summary>
		/// ПрПодп заявления, как его проверяет импорт (ImportTCZayavPlugin534): 1 - предприниматель,
		/// 2 - руководитель организации, 3 - представитель
		/// </summary>
		protected override string getSignerType(bool representative)
		{
			return representative ? "3" : payerAbn.code.Length == 12 ? "1" : "2";
		}

		protected override void onOKPressed()
		{
			base.onOKPressed();
			Description = "Заявление о ввозе товаров № " + numberEdit.Text.Trim() + " от " + datePicker.Value.ToString("dd.MM.yyyy");
		}
	}
}
