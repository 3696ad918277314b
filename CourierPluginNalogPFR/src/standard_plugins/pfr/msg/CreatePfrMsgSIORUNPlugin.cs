/*
 * Builds the compose dialog for a СИоРУН message and guards its single XML attachment.
 * createEditForm stores the form in frm, fixes the subject, leaves one empty category and hooks
 * two handlers. Both handlers read frm, so they only work after createEditForm has run. The
 * attachment handler accepts only an XML file with exactly one СИоРУН element and puts the
 * reporting year into the subject; the submit handler insists on exactly one attachment.
 */
using Courier.NET.standard_plugins.pfr;
using System;
using Courier.NET.engine;
using Courier.NET.DB;
using Courier.NET.GUI;
using MelveLin.util;
using System.IO;
using System.Windows.Forms;
using MelveLin.GUI;
using System.Xml;

namespace CourierPluginNalogPFR.standard_plugins.pfr.msg
{
    public class CreatePfrMsgSIORUNPlugin : CreatePfrMsgPlugin {

		EditPfrMsgForm frm;
		protected override void init()
		{
			base.init();
			code = "СИоРУН";
		}

        /**
         * Вернуть экземпляр диалога формирования сообщения
         */
        protected override EditPfrMsgForm createEditForm()
		{
			frm = base.createEditForm();
			//Заполняем тему
			frm.SubjectBox.Text = "Сведения о заработной плате сотрудников учреждений науки";
			frm.SubjectBox.ReadOnly = true;
			frm.categoryComboBox.Items.Clear();
			frm.categoryComboBox.Items.Add("");
            frm.categoryComboBox.SelectedIndex = 0;
            frm.setFileFilter(getFilenameFilter());

            // A false result from Frm_AttachmentAdded refuses the file.
            frm.BeforeAttachmentAdded += Frm_AttachmentAdded;
            frm.BeforeSubmit += Frm_BeforeSubmit;

			return frm;

        }

        /**
         *      Проверки перед отправкой
         */
        private void Frm_BeforeSubmit()
        {
            if (frm.getAttachments().Count != 1)
            {
                throw new Exception("Данный тип отправления предполагает ровно одно вложение.");
            }
        }

        private bool Frm_AttachmentAdded(String filename)
        {
            if (Path.GetExtension(filename).ToLower() != ".xml")
            {
                CourierGUI.Instance.showWarningMessage("Данный тип отправления предполагает вложение xml-формата.");
                return false;
            }
            // A second attachment is refused here already, while the submit check also catches a
            // form left with none.
            if (frm.getAttachments().Count > 0)
            {
                CourierGUI.Instance.showWarningMessage("Данный тип отправления предполагает ровно одно вложение.");
                return false;
            }
            XmlDocument document = new XmlDocument();
            document.Load(filename);
            // The "*" namespace argument matches the element by local name in any namespace.
            XmlNodeList nodes = document.GetElementsByTagName("СИоРУН", "*");
            if (nodes.Count != 1)
            {
                CourierGUI.Instance.showWarningMessage("Файл не является формализованным документом СИоРУН.");
                return false;
            }

            nodes = document.GetElementsByTagName("ОтчетныйПериод", "*");
            if (nodes.Count == 0)
            {
                CourierGUI.Instance.showWarningMessage("Не обнаружен тэг ОтчетныйПериод (ошибка формата?).");
                return false;
            }
            // Only the first ОтчетныйПериод is used; the text of its Год child is appended to the
            // fixed subject after a space.
            XmlNode opNode = nodes[0];
            XmlNode yearNode = XmlUtil.getFirstSubnodeByTagLocalName(opNode, "Год");
            String y = yearNode.InnerText;
            frm.SubjectBox.Text = "Сведения о заработной плате сотрудников учреждений науки " + y;
            return true;
        }

        /**
         * Метод возвращает маску файла и используется в качестве фильтра
         */
        public static String getFilenameFilter()
        {
            CourierAbonent localOrg = CourierEngine.Instance.LocalOrganization;
            // Hyphens are stripped from both codes, e.g. a КодУчасткаПФР of "087-001" becomes
            // "087001"; the eight "?" match exactly eight characters.
            return "Документы СИоРУН|ПФР_" + localOrg.getExtProperty("КодУчасткаПФР").Replace("-", "") + "_СИоРУН_" + localOrg.code.Replace("-","") + "_????????_*.xml";
        }

    }

}
