/*
 * Document plugin for ФССЭДО code 1001 that always enables REPLY. It answers REPLY by creating an
 * Обращение document through the create plugin registered for that code, with this document as the
 * original; other actions fall through to FSSEDODocPlugin.
 */
using System.Windows.Forms;

using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.util;
using Excel = TcKs.MSOffice.Excel;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.LetterSFR
{
    [Courier.NET.engine.CourierDocPlugin]
    public class FSSEDOSfrLetterDocPlugin : FSSEDODocPlugin
    {

        protected override void init()
        {
            base.init();
            code = "1001";
        }

        public override bool isActionEnabled(string actionName)
        {
            if (actionName == "REPLY")
                return true;
            return base.isActionEnabled(actionName);
        }

        public override bool performAction(string actionName, string parameter, params object[] targets)
        {
            if (actionName == "REPLY")
            {
                // REPLY counts as done only for a positive Id; a null result compares as false.
                return performReplyAction() > 0;
            }

            return base.performAction(actionName, parameter, targets);
        }

        protected override int? performReplyAction()
        {
            DefaultCreateDocPlugin createDocPlugin = engine.PluginsManager.getCreateDocPlugin(docType, "Обращение", "") as DefaultCreateDocPlugin;
            createDocPlugin.originalDocument = base.document;
            return createDocPlugin.createDoc();

        }
    }
}
