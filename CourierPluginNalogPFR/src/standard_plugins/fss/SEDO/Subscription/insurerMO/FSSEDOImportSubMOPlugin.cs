/*
 * Imports an insurer subscription request file (ПодпСтрМО, message type 7) into the ФССЭДО type.
 * The file dialog filters for subscribeInsRequest_*.xml or any XML, and customCheck accepts every
 * file name. Validation goes to a new FSSEDOCheckSubMOPlugin, and the description and form title
 * are separate fixed texts.
 */
using Courier.NET.engine;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.DB;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Subscription.insurerMO
{
    [CourierDocPlugin]
    public class FSSEDOImportSubMOPlugin : ImportFSSEDODocPlugin
    {
        protected override void init()
        {
            // This runs first so that the fields set after it replace the base values.
            base.init();
            docType = "ФССЭДО";            
            code = "ПодпСтрМО";
            messageType = "7"; // Вид документа - запрос подписки страхователя на оповещение об изменении статуса ЭЛН по основному месту работы в МО
        }
        protected override bool customCheck(string filename)
        {
            return true;
        }

        protected override DefaultCheckDocPlugin getCheckPlugin()
        {
            return new FSSEDOCheckSubMOPlugin();
        }

        public override string getFileDialogFilter()
        {
            var v = engine.LocalOrganization.code;
            return "Запрос на подписку страхователя МО|subscribeInsRequest_*.xml|Все XML-файлы|*.xml";
        }

        protected override string generateDescription()
        {
            return "Подписка страхователя на оповещение об изменении статуса ЭЛН по основному месту работы в МО";
        }

        protected override string getFormTitle()
        {
            return "Импорт файла Запрос на подписку страхователя МО";
        }
    }
}
