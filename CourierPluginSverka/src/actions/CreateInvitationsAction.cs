/*
 * Shows the invitation form. When the user confirms it with a book chosen, it asks that book's
 * document plugin to run the CREATE_INVITE_TO_SVERKA action with a quarter-year parameter. It then
 * reads the id of the created document back from the plugin's ExtraData and keeps it in
 * InvitationDocId for the caller.
 */
using System;
using MelveLin.engine;
using Courier.NET.DB;
using Courier.NET.engine;

namespace CourierPluginSverka.actions {
    [PluginAttribute]
    public class CreateInvitationsAction: IActionPlugin {
        /// <summary>
        /// Set only by execute, and stays null when the dialog is cancelled, no book is chosen or
        /// ExtraData is null.
        /// </summary>
        public int? InvitationDocId = null;

        public bool execute(GenericArmEngine engine, string parameter) {

            using (CreateSverkaInvForm frm = new CreateSverkaInvForm()) {
                if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK
                    && frm.SelectedBook != null) {
                    IDocumentPlugin docPlugin = frm.SelectedBook.getDocPlugin();
                    // The quarter is the combo index plus one, so index 0 gives "1-" followed by
                    // the trimmed year text.
                    bool result = docPlugin.performAction("CREATE_INVITE_TO_SVERKA", (frm.QuaterComboBox.SelectedIndex + 1).ToString() + "-" + frm.YearTextBox.Text.Trim());
                    //просто вида плагина теперь мало, чтобы заранее определить id удачно созданной сущности, придется взять ее из ExtraData
                    Object o = (docPlugin as GenericDocPlugin).ExtraData;
                    
                    InvitationDocId = (o == null) ? null : (int?)(o as CourierDocument).Id;
                    
                    return result;
                }
                return false;
            }
        }
    }
}
