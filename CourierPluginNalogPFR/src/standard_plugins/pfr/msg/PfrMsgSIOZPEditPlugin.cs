/*
 * Edit plugin with preview for СИОЗП messages: the subject is read-only, the only category is
 * "СИоЗП", and the attachment filter comes from CreatePfrMsgSIOZPPlugin.getFilenameFilter.
 */
using Courier.NET.standard_plugins.pfr;
using System.Resources;
using MelveLin.util;
using Courier.NET.DB;

namespace CourierPluginNalogPFR.standard_plugins.pfr.msg
{
    public class PfrMsgSIOZPEditPlugin : PfrMsgEditWithViewPlugin
    {
        protected override void init()
        {
            base.init();
            code = "СИОЗП";
        }

        protected override EditPfrMsgForm createEditForm()
        {
            EditPfrMsgForm frm = base.createEditForm();
            frm.SubjectBox.ReadOnly = true;
            frm.categoryComboBox.Items.Clear();
            frm.categoryComboBox.Items.Add("СИоЗП");
            frm.categoryComboBox.SelectedIndex = 0;

            frm.setFileFilter(CreatePfrMsgSIOZPPlugin.getFilenameFilter());

            return frm;
        }

    }
}
