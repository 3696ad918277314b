/*
 * Edit plugin for letters under code "0_1", with the bare Rosstat prefix as type. edit always
 * returns false, so these letters cannot be changed.
 */
using MelveLin.util;

using Courier.NET.DB;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.rosstat.letterOGS
{
    class RSEditSOSLetterPlugin : RSEditLetterPlugin
    {
        #region Переопределения правки

        // запрещаем редактирование входящих
        public override bool edit()
        {
            return false;
        }

        protected override void init()
        {
            docType = RS_TYPE_PREFIX;
            code = "0_1"; // после ExchangSOSLetterPlugin
        }
        #endregion
    }
}
