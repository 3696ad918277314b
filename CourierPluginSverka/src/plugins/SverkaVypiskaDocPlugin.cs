/*
 * Handles incoming reconciliation extracts. Besides the base actions it offers two more. One is a
 * developer-only comparison with a file picked from disk. The other is a processing action: it
 * compares the received extract with the one attached to the original invitation, records a result
 * document, sets the invitation's extended state and opens a wizard on the result. Deleting asks
 * for confirmation and passes the answered invitation to the base logic together with the state
 * "ACCEPTED".
 */
using System.Collections.Generic;

using MelveLin.engine;
using MelveLin.GUI;
using Courier.NET.engine;
using Courier.NET.DB;

using CourierPluginSverka.documents;
using Courier.NET.GUI;

using MelveLin.util;

namespace CourierPluginSverka.plugins
{
    [CourierDocPlugin]  //все выписки сверки
    public class SverkaVypiskaDocPlugin : SverkaDocPlugin
    {
        protected override void init()
        {
            // base.init runs first so that the docType and code set here are not overwritten by
            // it.
            base.init();
            docType = SVERKA_DOC_TYPE;
            code = SVERKA_VYPISKA_DOC_CODE;
        }

        /// <summary>
        /// Processing is enabled only for incoming extracts in state PROCESSED, but
        /// isActionAdvertised shows it for every incoming one, so it can appear before it can be
        /// used.
        /// </summary>
        public override bool isActionEnabled(string actionName)
        {
            if (actionName == "SVERKA_COMPARE_EXTRACTS")
                return MelveLin.engine.GenericArmEngine.devMode;
            else
            if (actionName == "SVERKA_PROCESS")
                return document.isIncoming && document.state == "PROCESSED";
            else
                return base.isActionEnabled(actionName);
        }

        public override bool isActionAdvertised(string actionName)
        {
            if (actionName == "SVERKA_COMPARE_EXTRACTS")
                return MelveLin.engine.GenericArmEngine.devMode;
            else
            if (actionName == "SVERKA_PROCESS")
                return document.isIncoming;
            else
                return base.isActionAdvertised(actionName);
        }

        public override bool performAction(string actionName, string parameter, params object[] targets)
        {
            if (actionName == "SVERKA_COMPARE_EXTRACTS")
                return performCompareExtracts(parameter);
            else
            if (actionName == "SVERKA_PROCESS")
                return performProcessVypiska(parameter);
            else
                return base.performAction(actionName, parameter, targets);
        }

        /// <summary>
        /// The invitation is found by getAnsweredInvitation, and the lambda ignores its argument
        /// and always yields "ACCEPTED".
        /// </summary>
        protected override bool performDelete(string parameter)
        {
            return deleteImportantDocument(
                "Удаляйте сформированную выписку только в крайнем случае, если хотите создать скорректированную.\r\n" +
                "Для сохранения логики документооборота, исходному приглашению будет возвращен предыдущий статус, а данная выписка будет удалена БЕЗВОЗВРАТНО.\r\n" +
                "Продолжить?",
                getAnsweredInvitation,
                p => "ACCEPTED");
        }

        private bool performProcessVypiska(string parameter)
        {
            GenericArmGUI gui = GenericArmGUI.getInstance();
            // Declining returns false before anything is parsed.
            if (!gui.showConfirmDlg("Обработать пришедшую выписку?", null))
                return false;
                //получим данные исходного документа
            VypiskaXmlDocument receivedVypiska = new VypiskaXmlDocument();
            receivedVypiska.parse(document.getDocContent());
                //найдем исходное приглашение
            CourierDocument root = AGenericDBRecord.get<CourierDocument>("DOC_ID=@param1", document.relatedOriginalDocId);
            List<CourierAttachment> invitationAttachments = root.getAttachments(SVERKA_VYPISKA_DOC_CODE);
            if (invitationAttachments.Count == 0)
            {
                gui.showWarningMessage("В исходном документе-приглашении не обнаружено выписки для сличения!", null);
                return false;
            }
            VypiskaXmlDocument sentVypiska = new VypiskaXmlDocument();
            // Only the first extract attached to the invitation is compared.
            sentVypiska.parse(invitationAttachments[0].getFile());

            List<string> diffs;
            // A null id means no result document was made; the state update and the wizard are
            // then skipped and false is returned.
            int? docId = createSverkaResult(document, receivedVypiska, sentVypiska, out diffs);
            if (docId.HasValue)
            {
                // The invitation's outcome is EOD_OK only when the extracts show no differences;
                // any difference gives EOD_UU.
                root.updateDocExtState(diffs.Count == 0 ? "EOD_OK" : "EOD_UU");
                // The result is reloaded by its new id, and the wizard is told whether any
                // differences exist.
                CourierDocument rs = AGenericDBRecord.get<CourierDocument>("DOC_ID=@param1", docId);
                RunWizardForSverkaResult(rs, diffs.Count > 0);
            }
            return docId.HasValue;            
        }

        /// <summary>
        /// Yields a record only while the related document's extended state is still ANSWER.
        /// </summary>
        private CourierDocument getAnsweredInvitation()
        {
            return AGenericDBRecord.get<CourierDocument>("DOC_ID=@param1 AND DOC_EXT_STATE=@param2", document.relatedDocId, "ANSWER");
        }

        /// <summary>
        /// Compares the current extract with a file the user picks; cancelling the dialog returns
        /// false, and otherwise true is returned after the comparison.
        /// </summary>
        private bool performCompareExtracts(object parameters)
        {
            string s = GenericArmGUI.showOpenFileDlg("Выберите выписку для сравнения", "Выписки|SVERKA_EXTRACT_*.xml");
            if (string.IsNullOrEmpty(s))
                return false;
            VypiskaXmlDocument d = new VypiskaXmlDocument();
            d.parse(document.getDocContent());
            VypiskaXmlDocument d2 = new VypiskaXmlDocument();
            d2.parse(s);
            compareExtracts(d, d2, null);
            return true;
        }
    }
}
