/*
 * Plugin for the "ОтветНаПровВыплат" answer document: only answers whose "Решение" header is
 * "Корректировка" may be edited or cloned, and the clone action runs the inherited
 * create-by-example path, whose new file gets a name built from its source document.
 */
using Courier.NET.engine;
using Courier.NET.DB;
using System.IO;
using System.Windows.Forms;
using System.Xml.Schema;
using MelveLin.util;
using WindowsFormsAero.Dialog;
using CourierNETLib;
using Courier;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.BenefitCheck
{
    [Courier.NET.engine.CourierDocPluginAttribute]
    public class FSSEDOBenefitApproveAnswerDocPlugin : FSSEDODocPlugin
    {
        protected override void init()
        {
            base.init();
            // Set after base.init so this code is the one that remains, whatever the base assigns.
            code = "ОтветНаПровВыплат";
        }




        public override bool isActionEnabled(string actionName)
        {
            // Editing needs both the base permission and the correction header; any other header
            // value disables it.
            if (actionName == "EDIT")
                return base.isActionEnabled(actionName) && document.getHeader("Решение") == "Корректировка";
            else if (actionName == "CREATE_CLONE")
            {
                //создавать только для корректировок!!! - подтипы: Решение = Корректировка
                return document.state == "SENT" && document.getHeader("Решение") == "Корректировка";
            }
            else
                return base.isActionEnabled(actionName);
        }




        public override bool performAction(string actionName, string parameter, params object[] targets)
        {
            // Only the clone action is intercepted; every other action keeps the base behaviour.
            if (actionName == "CREATE_CLONE")
            {
                return performCreateByExample();
            }
            else
                return base.performAction(actionName, parameter, targets);
        }




        //-------------- переопределить метод, используя суффикс _answer_
        protected override string generateClonedFileName(CourierDocument clone)
        {
            //get original document
            CourierDocument originalDoc = AGenericDBRecord.getById<CourierDocument>(clone.relatedOriginalDocId.Value);
            // Assumes the clone already has relatedOriginalDocId set; for an original "reply.xml"
            // this gives "reply_answer_" plus a dashless GUID plus ".xml", so repeated clones get
            // distinct names.
            return Path.GetFileNameWithoutExtension(originalDoc.filename) + "_answer_" + TextUtils.getGUIDNoDashes() + ".xml";
        }
    }
}
