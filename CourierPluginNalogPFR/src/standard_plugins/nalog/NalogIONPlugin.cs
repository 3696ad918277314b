/*
 * Handles ION-REQUEST documents, which are also found under the alias NALOGION534. It disables two
 * export actions, ties cloning to a license check, and allows a clone only for a NALOGION534
 * document whose stored version equals CURRENT_IOU_VERSION. A successful clone creates a new
 * document from the current one and then refreshes the hot-count folders named by the action. For
 * Norravel export, only the main document is labelled "request".
 */
using System.Collections.Generic;
using System.Linq;
using Courier.NET.engine;
using Courier.NET.DB;
using Courier.NET.GUI;
using Courier.NET.standard_actions;
using Courier.NET.standard_plugins.nalog;
using MelveLin.engine;
using MelveLin.GUI;

namespace CourierPluginNalogPFR.standard_plugins.nalog
{
    [CourierDocPlugin]
    public class NalogIONPlugin : NalogDocPlugin
    {
        /// <summary>
        /// A stored version must equal this string exactly before cloning is allowed; for example,
        /// "5.05" is refused.
        /// </summary>
        public const string CURRENT_IOU_VERSION = "5.06";
        protected override void init()
        {
            docType = "ION-REQUEST";
            isEditDescApplicable = true;
        }

        public override List<string> getPluginAliasTypes()
        {
            return new List<string> { "NALOGION534" };
        }

        public override bool isActionEnabled(string actionName)
        {
            // COPY_FOR_ROSSTAT and EXPORT_BANK_ANALITIKA are always off here; every other action
            // except cloning falls back to the base rules.
            if (actionName == "CREATE_CLONE")
                return StandardCreateDocAction.checkLicenseIfNeeded();
            else if (actionName == "COPY_FOR_ROSSTAT")
                return false;
            else if (actionName == "EXPORT_BANK_ANALITIKA")
                return false;
            else
                return base.isActionEnabled(actionName);
        }


        public override bool performAction(string actionName, string parameter, params object[] targets)
        {
            GenericArmAction action = GenericArmEngine.ActionList.getAction(actionName);
            // The document is reloaded by its own id before any check, so the docType and version
            // tested below come from the stored record.
            document.getById(document.Id);

            if (!isActionEnabled(actionName)) return false;
            else if (actionName == "CREATE_CLONE")
            {
                // Older documents created under another document type are refused even when their
                // version matches.
                string currentValue = "NALOGION534";
                if (currentValue != document.docType)
                {
                    CourierGUI.Instance.showWarningMessage("Данный запрос был сформирован для другого документооборота и с неактуальной версией формата.\r\n" +
                        "Вы не можете его клонировать. Создайте с нуля запрос по новому формату, и в дальнейшем клонируйте его!");
                    return false;
                }
                else if (version != CURRENT_IOU_VERSION)
                {
                    CourierGUI.Instance.showWarningMessage("Данный запрос был сформирован с неактуальной версией формата " + version + ".\r\n" +
                        "Вы не можете его клонировать. Создайте с нуля запрос по новому формату, и в дальнейшем клонируйте его!");
                    return false;
                }
                else
                {
                    StandardCreateDocAction ca = new StandardCreateDocAction();
                    // The current document is passed as the source for the new one, with its type,
                    // code and version.
                    ca.createDocument(engine, document.docType, document.Code, document.version, document);
                    // The same folder list is both saved for later refresh and refreshed in the
                    // tree at once.
                    setHotCountFoldersToRefresh(action.UpdateHotCountFolders.ToArray());
                    GenericArmGUI.getInstance().MainFoldersTree.refreshHotCount(action.UpdateHotCountFolders.ToArray());
                    return true;
                }
            }
            else return base.performAction(actionName, parameter, targets);
        }

        public override bool isExportableForNorravel()
        {
            return true;
        }

        protected override string getNorraVelDocType(string filename, string docType)
        {
            // Any document other than the main one gets an empty type.
            if (docType == NORRAVEL_MAIN)
                return "request";
            else
                return "";
        }
    }

}
