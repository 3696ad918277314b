/*
 * Document plugin for FZ229 answers (receipts or refusals), type NALOG534IN, code 10_05, that
 * guards their deletion. performAction reloads the document and rechecks isActionEnabled. DELETE
 * asks for confirmation and allows deletion only while the original request is REJECTED or
 * CONFIRMED. After a successful delete the request goes back to PENDING with a history note; other
 * actions go to the base plugin.
 */
using System;
using MelveLin.engine;
using MelveLin.GUI;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using CourierPluginNalogPFR.standard_plugins.nalog;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.fz229
{
    [CourierDocPlugin]
    public class FZ229KvitDocPlugin : DefaultDocumentPlugin
    {
        protected override void init()
        {
            base.init();
            docType = "NALOG534IN";
            code = "10_05";
        }

        public override bool performAction(string actionName, string parameter, params object[] targets)
        {
            GenericArmAction action = GenericArmEngine.ActionList.getAction(actionName);
            document.getById(document.Id); //обновим данные документа - например для того чтобы правильно отрисовалась кнопка при нажатии                        

            if (!isActionEnabled(actionName))
                return false;

            bool result = false;

            if (actionName.Equals("DELETE"))
            {
                // Declining the warning dialog returns false before anything is checked or
                // deleted.
                if (!CourierGUI.Instance.showWarningDlg("Категорически нежелательно удалять ответы на требование (квитанции либо отказы), так как в этом случае может нарушиться логика обмена с НО.\r\nВ любом случае, Вы должны будете корректно завершить документооборот, во избежание штрафных санкций.\r\nВы действительно хотите удалить документ \"" + document.description + "\"?", null))
                    return false;
                CourierDocument origDoc = CourierDocument.getById<CourierDocument>(document.relatedOriginalDocId.Value);
                // A request in any other state, such as ANSWER after an explanation or inventory
                // was made, blocks deletion, and result stays false.
                if (origDoc != null && (origDoc.extState == "REJECTED" || origDoc.extState == "CONFIRMED"))
                {
                    result = base.performAction(actionName, parameter, targets);
                    if (result)
                    {
                        // Returning the request to PENDING lets the accept and reject actions of
                        // FZ229DocPlugin534 apply to it again. All hot-count folders are
                        // refreshed.
                        origDoc.updateDocExtState("PENDING");
                        origDoc.addDocHistoryItem("WARN", "OTHER", "Был удален сформированный ответ (квитанция или отказ), возвращен предыдущий статус");
                        setHotCountFoldersToRefresh("*");
                    }                    
                }
                else
                {
                    CourierGUI.Instance.showErrorMessage("Исходное требование имеет статус, не подходящий для удаления ответа (например, уже было сформировано пояснение или опись).");
                }
                return result;
            }

            return base.performAction(actionName, parameter, targets);
        }
    }
}
