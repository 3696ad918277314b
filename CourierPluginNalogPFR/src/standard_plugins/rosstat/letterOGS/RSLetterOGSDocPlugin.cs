/*
 * Document plugin for incoming OGS letters (code "2_1") that adds a Reply action. Reply is always
 * advertised, but it is enabled only while neither the state nor the extended state contains
 * ERROR. Performing it creates a respondent letter through the create plugin, links that letter to
 * this one and opens its wizard.
 */
using System;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.GUI;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.rosstat.letterOGS
{
    [CourierDocPluginAttribute]
    public class RSLetterOGSDocPlugin : DefaultDocumentPlugin
    {
        #region Переопределение правки

        protected override void init()
        {
            docType = RS_TYPE_PREFIX;
            code = "2_1";
        }

        public override bool isActionEnabled(string actionName)
        {
            // отключим отправку при ошибках
            bool hasErrs = (document.state+document.extState).ToUpper().Contains("ERROR");

            // Only REPLY depends on the error test. For example, state "PROCESSED" with extState
            // "SIGN_ERROR" joins to "PROCESSEDSIGN_ERROR", which contains ERROR, so Reply is
            // disabled. Other actions follow the base rules.
            if (actionName == "REPLY")
                return !hasErrs;
            else
                return base.isActionEnabled(actionName);
        }

        protected override int? performReplyAction()
        {
            ICreateDocPlugin cp = engine.PluginsManager.getCreateDocPlugin(RS_TYPE_PREFIX + "письмоРеспондент", "письмо", "");

            // обязательно проставим оригинальный док, чтобы впоследствии отпралять в правильном направлении
            (cp as DefaultCreateDocPlugin).originalDocument = document;
            
            // originalDocument must already be set when createDoc runs. A null id means nothing
            // was created, so the wizard is skipped and null is returned.
            int? id = cp.createDoc(RS_TYPE_PREFIX + "письмоРеспондент", "письмо", "");

            if (id != null)
                ((cp.getDocument() as CourierDocument).getDocPlugin() as DefaultDocumentPlugin).runWizard();

            return id;
        }

        public override bool isActionAdvertised(string actionName)
        {
            if (actionName == "REPLY")
                return true;
            else
                return base.isActionAdvertised(actionName);
        }
		#endregion
    }
}
