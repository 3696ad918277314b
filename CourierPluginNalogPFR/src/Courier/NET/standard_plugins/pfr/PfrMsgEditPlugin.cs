/*
 * Provides editing, viewing and preview preparation for PFR message documents. edit() refuses
 * retro-conversion documents, fills the recipient box using a filter built from the local
 * organization's PFR site code, preselects the current receiver and saves the receiver and subject
 * on OK. view() renders letters through an XSLT transform into a temporary HTML page, and renders
 * several other document codes with a fixed stylesheet chosen by code. getPreviewDocXMLContent()
 * takes the base preview XML, rebuilds the inner content element and stamps info attributes with
 * dates, direction and processing status.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using MelveLin.GUI;
using Courier.NET.standard_plugins.pfr.sved;
using CourierPluginNalogPFR.standard_plugins.pfr;
using MelveLin.engine;
using MelveLin.util;
using System.IO;
using System.Xml;

namespace Courier.NET.standard_plugins.pfr
{
    [CourierDocPluginAttribute()]
    public class PfrMsgEditPlugin : PfrSvedEditPlugin
    {
        /// <summary>
        /// Returns true only after the dialog closes with OK and the document has been updated;
        /// returns false for retro-conversion documents or a cancelled dialog.
        /// </summary>
        public override bool edit()
        {
            // если документ с АРМ ретроконверсии, то пока его можно только отправить
            if (PfrMsgPlugin.IsRetroConversionMsg(document))
            {
                CourierGUI.Instance.showWarningMessage("Документ (ретроконверсия) можно только отправить, редактировать нельзя.");
                return false;
            }

            using (EditPfrMsgForm editForm = createEditForm())
            {
                editForm.Document = document;
                // странно, но нужен этот костыль - плохо переопределяется карточка редактирования и не используется стандартный
                targetAbonentFilterExtraCondition = "ABN_CODE='"+this.engine.LocalOrganization.getExtProperty("КодУчасткаПФР").Replace("'", "")+"'";
                List<CourierAbonent> abnList = this.fillRecipientsList(editForm.RcptBox);

                // Selects the entry whose abonent Id equals the current receiver; if none matches,
                // the box keeps whatever selection it already had.
                for (int i = 0; i < abnList.Count; i++)
                {
                    if (document.receiverAbnId == abnList[i].Id)
                    {
                        editForm.RcptBox.SelectedIndex = i;
                        break;
                    }
                }                
                editForm.ShowDialog();
                if (editForm.DialogResult == DialogResult.OK)
                {
                    // get new values 
                    document.receiverAbnId = abnList[editForm.RcptBox.SelectedIndex].Id;
                    document.description = editForm.SubjectBox.Text;
                    document.update();
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Override point for subclasses that need a derived form; edit() disposes whatever
        /// instance this returns.
        /// </summary>
        protected virtual EditPfrMsgForm createEditForm()
        {
            return new EditPfrMsgForm();
        }

        public override void view()
        {
            if (document.Code == "письмо")
            {
                using (var viewForm = new ViewDocForm())
                {
                    viewForm.Text = "Просмотр письма, тема: " + document.description;
                    
                    XmlDocument xml = this.getPreviewDocXMLContent();

                    // On success the form opens view.htm from the temp path; on failure only a
                    // message box is shown and the form is never displayed.
                    if (!XsltDocTransformer.transformDocument(xml.InnerXml, document, false))
                    {
                        MessageBox.Show("Не удалось отобразить печатную форму  (см. лог)!");
                    }
                    else
                    {
                        GenericArmGUI.navigate(viewForm.WebBrowser, "file://" + GenericArmEngine.TempPath + "/view.htm");
                        viewForm.ShowDialog();
                    }
                }
            }
            else
            {
                string xslFileName = null;
                // Codes "сведения", "1" and "2" share one stylesheet; any code not listed leaves
                // xslFileName null, so nothing is shown.
                if (document.Code == "сведения" || document.Code == "1" || document.Code == "2")
                    xslFileName = "opisSved.xsl";
                else if (document.Code == "протокол")  
                    xslFileName = "protocol.xsl";                
                else if (document.Code == "подтверждениеПолучения")
                    xslFileName = "MailAnswer.xsl";
                else if (document.Code == "транспортнаяКвитанция")
                    xslFileName = "sos_transportreceipt.xsl";

                if (!string.IsNullOrEmpty(xslFileName))
                {
                    // The stylesheet is read from the forms folder under the startup path; a
                    // missing file makes ReadAllBytes throw.
                    byte[] xsl = System.IO.File.ReadAllBytes(Application.StartupPath + "/forms/" + xslFileName);
                    GenericArmGUI.getInstance().showWithSaxon(document, document.getFile(), xsl, false);
                }
            }
        }

        /// <summary>
        /// Matching ignores case: "report.PROT" gives ".txt", "table.do" gives ".xls", and
        /// "msg.xml" falls through to Path.GetExtension and gives ".xml".
        /// </summary>
        protected override string getExtension(string filename)
        {
            string filenameLower = filename.ToLower();
            if (filenameLower.EndsWith(".prot"))
                return ".txt";
            else if (filenameLower.EndsWith(".do"))
                return ".xls";
            else
                return Path.GetExtension(filename);
        }

        protected override string getExtension()
        {
            return getExtension(document.filename);            
        }

        /// <summary>
        /// Возвращает xml-row для отображения в предпросмотре
        /// если есть Содержимое, то заменяет его на внутренее содержимое
        /// </summary>
        /// <returns></returns>
        protected override XmlDocument getPreviewDocXMLContent()
        {
            XmlDocument retVal = base.getPreviewDocXMLContent();

            try
            {
                string newValue = "Просмотр невозможен!";
                if (string.IsNullOrEmpty(retVal.InnerXml))
                {
                    // An empty base preview is replaced by a single Error element, and no info
                    // attributes are stamped in that case.
                    retVal.InnerXml = "<Error>Просмотр невозможен! Вероятнее всего произошла критичная ошибка при обработке (не верны подписи или сообщение не расшифровано).</Error>";
                }
                else
                {
                    var node = retVal.SelectSingleNode("/Сообщение/Документ/Содержимое");
                    if (node != null)
                    {
                        newValue = node.InnerXml;
                        // The inner XML is wrapped in a new root so it can be parsed on its own;
                        // if it is not well-formed, LoadXml throws before anything is removed and
                        // the catch returns the untouched document.
                        newValue = "<Содержимое>" + newValue + "</Содержимое>";
                        XmlDocument newXml = new XmlDocument();
                        newXml.LoadXml(newValue);
                        // The old element is removed and the rebuilt copy is imported and
                        // appended, so it ends up as the last child of Документ.
                        retVal.SelectSingleNode("/Сообщение/Документ").RemoveChild(retVal.SelectSingleNode("/Сообщение/Документ/Содержимое"));
                        retVal.SelectSingleNode("/Сообщение/Документ").AppendChild(retVal.ImportNode(newXml.DocumentElement, true));

                    }

                    // Dates are written as day.month.year hours:minutes:seconds in 24-hour form,
                    // and each one only when it has a value.
                    if (document.createDate.HasValue)
                        XmlUtil.setAttrValue(retVal.GetElementsByTagName("Инфо")[0], "ДатаСоздания", document.createDate.Value.ToString("dd.MM.yyyy HH:mm:ss"));
                    if (document.transferDate.HasValue)
                        XmlUtil.setAttrValue(retVal.GetElementsByTagName("Инфо")[0], "ДатаОтправки", document.transferDate.Value.ToString("dd.MM.yyyy HH:mm:ss"));

                    // A sender code of exactly 14 characters marks the message as outgoing, and
                    // any other length marks it as incoming; a missing Отправитель element or Код
                    // attribute throws and is caught below.
                    if (retVal.GetElementsByTagName("Отправитель")[0].Attributes["Код"].Value.Length == 14)
                        XmlUtil.setAttrValue(retVal.GetElementsByTagName("Инфо")[0], "Направление", "Исходящий");
                    else
                        XmlUtil.setAttrValue(retVal.GetElementsByTagName("Инфо")[0], "Направление", "Входящий");

                    String state = document.state;
                    String extState = document.extState;

                    // The main status is always stamped, while the extended status is added only
                    // when extState is non-empty.
                    XmlUtil.setAttrValue(retVal.GetElementsByTagName("Инфо")[0], "СтатусОбработки", VerbosePfrDocStatePlugin.verboseState(document));
                    if (!string.IsNullOrEmpty(extState))
                        XmlUtil.setAttrValue(retVal.GetElementsByTagName("Инфо")[0], "ДопСтатусОбработки", VerbosePfrExtDocStatePlugin.verboseExtState(document));
                }

                return retVal;
            }
            catch(Exception e)
            {
                // Any failure is logged and the document is returned as far as it was modified, so
                // the preview can still be shown.
                RennefenLogger.error("Ошибка генерации предпросмотра", e);
                return retVal;
            }
        }

        protected override void init()
        {
            docType = "Письмо";
        }

        public override List<string> getPluginAliasTypes()
        {
            return new List<string> { "Письмо_ЭДО" };
        }
    }

}
