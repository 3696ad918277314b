/*
 * Handles NALOG534IN documents with code 07_01 and turns off the CHECK_SIGNATURES action, leaving
 * every other action to the base plugin.
 */
using Courier.NET.engine;
using Courier.NET.VisualComponents;
using Courier.NET.DB;
using Courier.NET;
using MelveLin.util;
using MelveLin.GUI;


namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
    /// <summary>
    /// Плагин, отвечающий за обработку экспортных (ИсходящийДокумент) документов ФОРМАТ/НАЛОГ534
    /// </summary>

    [CourierDocPlugin]
    public class ErrorDocPlugin534 : DefaultDocumentPlugin
    {
        #region Переопределение методов базового класса

        protected override void init()
        {
            docType = "NALOG534IN";
            code = "07_01";
        }

        public override bool isActionEnabled(string actionName)
        {
            // This action is always reported as disabled, whatever the base class would return.
            if (actionName == "CHECK_SIGNATURES")
                return false;
            return base.isActionEnabled(actionName);
        }

        
        #endregion

    }
}
