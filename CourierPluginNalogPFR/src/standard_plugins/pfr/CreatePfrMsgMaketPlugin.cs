/*
 * Creates pension-case layout documents, available only in regions listed in a setting. createDoc
 * first checks the first three characters of the local organization's PFR section code against the
 * "PFRParams/MaketAvailable" setting and only then hands over to the base creation. The base class
 * then drives the layout edit form and generateXmlHeaders, which adds the form's layout fields to
 * the document's XML node.
 */
using System;
using Courier.NET.DB;


using MelveLin;
using Courier.NET.engine;
using MelveLin.engine;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.VisualComponents;
using System.Windows.Forms;
using Courier.NET.standard_plugins.pfr;
using System.Xml;

namespace CourierPluginNalogPFR.standard_plugins.pfr
{
    [CourierDocPlugin]
    public class CreatePfrMsgMaketPlugin : CreatePfrMsgPlugin
    {
        /// <summary>
        /// The setting "*" allows every region. Any other value is searched as a substring for the
        /// three-character code, so "078,047" admits a code starting "078". A blocked region gets a
        /// warning and null, and no document is created.
        /// </summary>
        public override int? createDoc(string doctype, string code, string version, CourierDocument docToClone)
        {
            CourierEngine en = CourierEngine.Instance;
            string availableUPFR = en.getSetting("PFRParams", "MaketAvailable");
            string codeUPFR = en.LocalOrganization.getExtProperty("КодУчасткаПФР");
            // A code shorter than three characters would break Substring, so it is reported as an
            // unfilled setting.
            if (codeUPFR.Length < 3)
                throw new Exception("Не заполнен Код УПФР в настройках Вашей организации!");

            string uPFR = codeUPFR.Substring(0, 3);
            if (availableUPFR != "*" && !availableUPFR.Contains(uPFR))
            {
                en.getGUI().showWarningMessage("Этот функционал недоступен в данный момент в Вашем регионе!");
                return null;
            }
            return base.createDoc(doctype, code, version, docToClone);

        }
        protected override bool autoSetSubject(EditPfrMsgForm cdf)
        {
            return true;
        }

        protected override void init()
        {
            // base.init runs first so that the "макет" code set here is not overwritten.
            base.init();

            this.code = "макет";
        }

        protected override EditPfrMsgForm createEditForm()
        {
            EditPfrMsgMaketForm form = new EditPfrMsgMaketForm();
            form.Text = "Создание макета пенсионных дел";
            return form;
        }

        protected override XmlDocument generateXmlHeaders(EditPfrMsgForm cdf)
        {
            XmlDocument xml = base.generateXmlHeaders(cdf);
            EditPfrMsgMaketForm form = (EditPfrMsgMaketForm)cdf;
            setMaketXmlHeaders(this.document, xml, form);

            return xml;

        }

        /// <summary>
        /// Public and static so other plugins can add the same five layout elements. The values are
        /// trimmed, and the pension date is written as dd.MM.yyyy.
        /// </summary>
        public static void setMaketXmlHeaders(CourierDocument document, XmlDocument xml, EditPfrMsgMaketForm maketForm)
        {
            XmlNode root = document.getDocumentXmlNode(xml);

            XmlNode el1 = xml.CreateElement("снилс");
            el1.AppendChild(xml.CreateTextNode(maketForm.snilsField.Text.Trim()));
            root.AppendChild(el1);

            XmlNode el2 = xml.CreateElement("упфрКод");
            el2.AppendChild(xml.CreateTextNode(maketForm.UPFRCodeEdit.textBox.Text.Trim()));
            root.AppendChild(el2);

            XmlNode el3 = xml.CreateElement("упфрИмя");
            el3.AppendChild(xml.CreateTextNode(maketForm.UPFRNameLabel.Text.Trim()));
            root.AppendChild(el3);

            XmlNode el4 = xml.CreateElement("датаПенсии");
            el4.AppendChild(xml.CreateTextNode(maketForm.DatePravoPicker.Value.ToString("dd.MM.yyyy")));
            root.AppendChild(el4);

            XmlNode el5 = xml.CreateElement("стаж");
            // This reads the text of whichever length-of-service item is selected.
            el5.AppendChild(xml.CreateTextNode(maketForm.StazhBox.SelectedItem.ToString()));
            root.AppendChild(el5);
            
        }

    }
}
