/*
 * Imports an unsubscription file for insurer employees (ОтписЗастрМО, message type 4) into the
 * ФССЭДО type. The file dialog filters for unsubscribeRecipientRequest_*.xml or any XML, and
 * customCheck accepts every file name. getCheckPlugin returns a FSSEDOCheckSubEmplMOPlugin, whose
 * check overloads return true, and the description and title are the same fixed text.
 */
using Courier.NET.engine;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.DB;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.Subscription.insurerMO;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Subscription.employeeMO
{
    [CourierDocPlugin]
    public class FSSEDOImportUnsubEmplMOPlugin : ImportFSSEDODocPlugin
    {
        protected override void init()
        {
            // This call comes first so that the type, code and message type set below take
            // precedence over the base values.
            base.init();
            docType = "ФССЭДО";            
            code = "ОтписЗастрМО";
            messageType = "4";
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
            return "Снятие с подписки работников страхователя МО|unsubscribeRecipientRequest_*.xml|Все XML-файлы|*.xml";
        }

        protected override string generateDescription()
        {
            return "Снятие с подписки работников страхователя на изменение статуса их ЭЛН в МО";
        }

        protected override string getFormTitle()
        {
            return "Снятие с подписки работников страхователя на изменение статуса их ЭЛН в МО";
        }
    }
}
