/*
 * Edit plugin for incoming OGS letters under code "2_1", with the bare Rosstat prefix as type.
 * edit always returns false, so these letters cannot be changed.
 */
using MelveLin.util;

using Courier.NET.DB;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.rosstat.letterOGS
{
    [CourierDocPluginAttribute]
    public class RSEditLetterOGSDocPlugin : RSEditLetterPlugin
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
            code = "2_1";
        }
        #endregion
    }
}
