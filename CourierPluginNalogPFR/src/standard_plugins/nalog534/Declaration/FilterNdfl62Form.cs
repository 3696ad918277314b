namespace CourierPluginNalogPFR.standard_plugins.nalog534.Declaration
{
	/// <summary>
	/// Выбор при просмотре расчета 6-НДФЛ: без справок о доходах (СправДох) или полностью.
	/// </summary>
	public class FilterNdfl62Form : FilterRsvForm
	{
		public FilterNdfl62Form() : base("Просмотр расчета 6-НДФЛ", "Только расчет (без справок о доходах)", "Расчет полностью") { }
	}
}
