/*
 * Imports a subscription file for insurer employees (ПодпЗастрМО, message type 3) into the ФССЭДО
 * type. The file dialog offers subscribeRecipientRequest_*.xml or any XML, and customCheck accepts
 * every file name. Validation goes to FSSEDOCheckSubEmplMOPlugin, whose check overloads return
 * true, and the description and form title share one fixed text.
 */
using Courier.NET.engine;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.DB;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Subscription.employeeMO
{
    [CourierDocPlugin]
    public class FSSEDOImportSubEmplMOPlugin : ImportFSSEDODocPlugin
    {
        protected override void init()
        {
            // base.init runs first so that the values set below override the ones it sets.
            base.init();
            docType = "ФССЭДО";            
            code = "ПодпЗастрМО";
            messageType = "3";
        }
        protected override bool customCheck(string filename)
        {
            return true;
        }

        protected override DefaultCheckDocPlugin getCheckPlugin()
        {
            return new FSSEDOCheckSubEmplMOPlugin();
        }

        public override string getFileDialogFilter()
        {
            var v = engine.LocalOrganization.code;
            return "Подписка работников страхователя МО|subscribeRecipientRequest_*.xml|Все XML-файлы|*.xml";
        }

        protected override string generateDescription()
        {
            return "Подписка работников страхователя на уведомление об изменении статуса ЭЛН его работников в МО";
        }

        protected override string getFormTitle()
        {
            return "Подписка работников страхователя на уведомление об изменении статуса ЭЛН его работников в МО";
        }
    }
}
