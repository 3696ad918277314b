/*
 * Sets ФССЭДО document actions on top of the FSS SOAP plugin. All signing actions and signature
 * checks are disabled, EDIT needs the CREATED source header, and encryption is allowed only in
 * CHECKED or DRAFT state. For an incoming, unread document with one of the listed codes, VIEW
 * opens the viewer, marks the document read and refreshes the GUI. It then sets GoToFolder instead
 * of using the base handling.
 */
using System;

using MelveLin.util;
using MelveLin.GUI;
using MelveLin.engine;

using Courier.NET.engine;
using Courier.NET.DB;
using Courier.NET.GUI;


namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO
{
	[CourierDocPlugin]
	public class FSSEDODocPlugin : FSSSOAPDocPlugin {

        protected override void init()
        {
            base.init();
            docType = "ФССЭДО";
            isEditApplicable = isFormatCheckApplicable = true;
        }

        public override bool isActionEnabled(string actionName)
        {
            if (actionName == "EDIT") {
                // Imported documents lack the CREATED source header, so they cannot be edited even
                // when the base plugin would allow it.
                return base.isActionEnabled(actionName) && document.getHeader("Источник") == "CREATED";
            }
            else if (actionName.StartsWith("SIGN") 
                || actionName == "CHECK_SIGNATURES") {

                return false;
            }
            else if (actionName == "CRYPT") {
                // The state is checked directly without consulting the base plugin.
                return document.state == "CHECKED" || document.state == "DRAFT";
	    
            }
            return base.isActionEnabled(actionName);
        }
        
        public override bool performAction(string actionName, string parameter, params object[] targets)
        {
            GenericArmAction action = GenericArmEngine.ActionList.getAction(actionName);
            // Reloads the record so that the state and headers checked below are current.
            document.getById(document.Id);
            
            if (!isActionEnabled(actionName)) return false;
            else if (actionName == "VIEW") {
                // читаем документ и перемещаем в папку Прочитанные
                if (document.Code.Equals("10") || document.Code.Equals("300") ||
                    document.Code.Equals("301") || document.Code.Equals("302") ||
                    document.Code.Equals("303") || document.Code.Equals("304") ||
                    document.Code.Equals("305") || document.Code.Equals("306") ||
                    document.Code.Equals("307") || document.Code.Equals("308") ||
                    document.Code.Equals("309") || document.Code.Equals("310") ||
                    document.Code.Equals("311") || document.Code.Equals("312")) {
                    // Documents with other codes, or that are outgoing or already read, go on to
                    // the base handling.
                    if (document.isIncoming && document.isUnread()) {
                        IEditDocPlugin plugin = engine.PluginsManager.getEditDocPlugin(document);
                        plugin.multiDocContext = multiDocContext;
                        plugin.view();
                        (GenericArmGUI.getInstance().getSelectedDocument()as CourierDocument).setRead();

						CourierGUI gui = engine.getGUI();
						// Before the list is refreshed, the unread counters in the folder tree are
						// updated.
						gui.MainFoldersTree.refreshHotCount("UNREAD_MESSAGES","INCOMING_FZ229_UNREAD");
						// The list refresh runs with aborting turned off, and aborting is turned
						// back on right after it.
						gui.abortCurrentListFilling=false;
						gui.refreshDocList();
						gui.abortCurrentListFilling=true;
						//только в ФССЭДО при просмотре входящего документа метим папку для перехода
						GoToFolder = "*";
                        return true;
                    }
                }
            }

            return base.performAction(actionName, parameter, targets);
        }
	}
}
