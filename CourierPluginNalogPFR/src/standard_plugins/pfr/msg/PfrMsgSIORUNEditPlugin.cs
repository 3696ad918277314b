/*
 * Edit plugin with preview for СИоРУН messages that locks the form: read-only subject, a single
 * empty category in a disabled box, and adding or deleting attachments switched off.
 */
using Courier.NET.standard_plugins.pfr;
using MelveLin.util;
using Courier.NET.DB;

namespace CourierPluginNalogPFR.standard_plugins.pfr.msg
{
    public class PfrMsgSIORUNEditPlugin : PfrMsgEditWithViewPlugin
    {
        protected override void init()
        {
            base.init();
            code = "СИоРУН";
        }

        protected override EditPfrMsgForm createEditForm()
        {
            EditPfrMsgForm frm = base.createEditForm();
            frm.SubjectBox.ReadOnly = true;
            frm.categoryComboBox.Items.Clear();
            frm.categoryComboBox.Items.Add("");
            frm.categoryComboBox.SelectedIndex = 0;
            frm.categoryComboBox.Enabled = false;
            frm.addAttachmentBtn.Enabled = false;
            frm.IsDeleteAttEnabled = false;
            return frm;
        }

    }
}
