/*
 * Handles received sick-leave records: signing and signature checking are off, and CREATE_ANSWER
 * is offered until an answer has been sent. Creating an answer goes through the create-document
 * plugin registered for the answer kind and version, links it to this record, and opens the wizard
 * on the new document when creation succeeds.
 */
using System;
using System.Security.Cryptography.Pkcs;
using System.Windows.Forms;
using MelveLin;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.VisualComponents;
using CourierNETLib;
using CourierNETLib.DB;
using CourierNETLib.VisualComponents;
using CourierPluginNalogPFR.standard_plugins.fss.FSSELN.util;
using DotRas;
using Microsoft.Win32;
using TcKs.MSOffice.Excel;
using Courier.NET.GUI;

namespace CourierPluginNalogPFR.standard_plugins.fss.FSSELN
{
    [CourierDocPluginAttribute()]
    public class FSSELNDocPlugin : FSSSOAPDocPlugin
    {

        protected override void init()
        {
            base.init();
            docType = "ФСС";
            code = "ЭЛН";
            isEditApplicable = false;
            isFormatCheckApplicable = false;
        }

        public override bool isActionEnabled(string actionName)
        {
            if (actionName == "CHECK_SIGNATURES")
                return false;
            else if (actionName == "CREATE_ANSWER")
            {
                // The ANSWER state is set by the answer plugin after a successful send, so a
                // record can be answered until then.
                return document.Code == "ЭЛН" && document.extState != "ANSWER";
            }
            else if (actionName.StartsWith("SIGN"))
                return false;
            else
                return base.isActionEnabled(actionName);
        }

        public override bool performAction(string actionName, string parameter, params object[] targets)
        {
            if (actionName == "CREATE_ANSWER")
            {
                // The plugin registered for the answer kind and version must be a
                // CreateELNAnswerPlugin; otherwise the "as" cast gives null and the next line
                // throws.
                CreateELNAnswerPlugin plugin = engine.PluginsManager.getCreateDocPlugin("ФСС", "ЭЛН_Ответ", document.version) as CreateELNAnswerPlugin;
                plugin.originalDocument = document;
                // A null id means nothing was created, so the wizard is skipped and false is
                // returned.
                int? id = plugin.createDoc();

                if (id != null)
                {
                    ((plugin.getDocument() as CourierDocument).getDocPlugin() as DefaultDocumentPlugin).runWizard();
                }

                return id != null;
            }
            else if (actionName == "CHECK_SIGNATURES")
            {
                ((GenericArmGUI)CourierGUI.Instance).showMessage("В силу особенностей формата (криптографические операции осуществляются на лету) это действие для данного типа документов неприменимо!");
                return false;
            }
            else
                return base.performAction(actionName, parameter, targets);
        }
    }
}
