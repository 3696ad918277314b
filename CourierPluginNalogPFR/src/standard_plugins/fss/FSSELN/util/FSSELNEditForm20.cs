using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.fss.FSSELN.util
{
    /// <summary>
    /// Данные работодателя для ЭЛН в формате 2.0
    /// </summary>
    [CourierDocForm]
    public class FSSELNEditForm20 : FSSELNEditForm
    {
        public FSSELNEditForm20()
        {
            DocVersion = "V20";
            Text = "Данные работодателя для ЭЛН (формат 2.0)";
        }
    }
}
