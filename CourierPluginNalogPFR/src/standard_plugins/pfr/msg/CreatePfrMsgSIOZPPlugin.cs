/*
 * Specialises the base PFR message-creation plugin for the СИОЗП message kind. init sets the
 * message code after the base setup. createEditForm takes the base form, locks it to a fixed
 * subject and a single category, and passes the static filename filter to its file picker.
 */
using System;
using MelveLin.util;
using Courier.NET.standard_plugins.pfr;
using Courier.NET.engine;
using Courier.NET.DB;

namespace CourierPluginNalogPFR.standard_plugins.pfr.msg
{
    public class CreatePfrMsgSIOZPPlugin : CreatePfrMsgPlugin
    {
        protected override void init()
        {
            base.init();
            code = "СИОЗП";
        }

        protected override EditPfrMsgForm createEditForm()
        {
            EditPfrMsgForm mf = base.createEditForm();
            mf.SubjectBox.Text = "Информация о заработной плате";
            mf.SubjectBox.ReadOnly = true;
            mf.categoryComboBox.Items.Clear();
            mf.categoryComboBox.Items.Add("СИоЗП");
            mf.categoryComboBox.SelectedIndex = 0;
            mf.setFileFilter(getFilenameFilter());
            return mf;
        }

        public static string getFilenameFilter()
        {
            CourierAbonent  org = CourierEngine.Instance.LocalOrganization;
            string code = org.getExtProperty("КодУчасткаПФР").Replace("-", ""); 
            // Hyphens are stripped from both codes. For example, a site code "087-001" and an
            // organization code "087-001-000001" give
            // ПФР_087001_СИоЗП_087001000001_????????_*.xml, where ???????? matches exactly eight
            // characters, followed by an all-files entry.
            return "Документы СИОЗП|ПФР_" + code + "_СИоЗП_" + org.code.Replace("-", "") + "_????????_*.xml;|Все документы|*.*";
        }
    }
}
