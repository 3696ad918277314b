using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.VisualComponents;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Dohod.Inquiry
{
    /// <summary>
    /// Заявление о выдаче справки о состоянии расчетов (сообщение 317, Application): идентификатор
    /// сообщения, реквизиты страхователя и дата, на которую запрашивается справка
    /// </summary>
    [CourierDocForm]
    public class FSSEDOApplicationForm : FSSEDOBaseDocForm
    {
        public const string MESSAGE_TYPE = "317";

        public CourierTextBox RegNumLabel;
        public CourierTextBox INNLabel;
        public CourierTextBox NameLabel;
        public CourierTextBox DateEdit;

        /// <summary>
        /// Идентификатор сообщения (idMessage), на который ссылается ответ СФР
        /// </summary>
        public readonly string IdMessage = TextUtils.getGUIDNoDashes();

        public FSSEDOApplicationForm()
        {
            DocType = "ФССЭДО";
            DocCode = "ЗаявлСправРасч";
            DocVersion = "";
            Text = "Заявление о выдаче справки о состоянии расчетов";
            ClientSize = new Size(560, 220);

            RegNumLabel = field("Рег. номер страхователя", "regNum", readOnly: true);
            INNLabel = field("ИНН", "inn", readOnly: true);
            NameLabel = field("Наименование", "name", readOnly: true);
            DateEdit = field("Справка на дату (ДД.ММ.ГГГГ)", "reportDate");
            DateEdit.CheckPattern = "^[0-9]{2}\\.[0-9]{2}\\.[0-9]{4}$";
            DateEdit.Required = true;
            DateEdit.setValue(DateTime.Today.ToString("dd.MM.yyyy"));
        }

        public override void init(CourierEngine engine)
        {
            base.init(engine);
            if (Engine.LocalOrganization == null)
                return;
            RegNumLabel.setValue(CourierAbonentFSSClient.getRegNumSFRorOldRegNumFSS(Engine.LocalOrganization));
            INNLabel.setValue(Engine.LocalOrganization.CardId);
            NameLabel.setValue(Engine.LocalOrganization.Name);
        }

        public override string generateDescription()
        {
            return FSSEDOReference.getSubjectFSS(MESSAGE_TYPE) + " на " + DateEdit.getValue();
        }

        public override void addExtraHeaders(XmlNode docXmlNode)
        {
            Document.addXmlDocHeader(docXmlNode, "InteractionType", "2", true);
            Document.addXmlDocHeader(docXmlNode, "MessageType", MESSAGE_TYPE, true);
            Document.addXmlDocHeader(docXmlNode, "idMessage", IdMessage, true);
        }

        public override byte[] generateTransportXml()
        {
            string ns = FSSEDOSOAPBase.XML_NS_FSS_INTEGR_SEDO_V01_NS;
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "UTF-8", null));
            XmlElement root = (XmlElement)doc.AppendChild(doc.CreateElement("Application", ns));
            root.AppendChild(doc.CreateElement("idMessage", ns)).InnerText = IdMessage;
            XmlElement insurer = (XmlElement)root.AppendChild(doc.CreateElement("insurer", ns));
            insurer.AppendChild(doc.CreateElement("regNum", ns)).InnerText = RegNumLabel.getValue();
            insurer.AppendChild(doc.CreateElement("inn", ns)).InnerText = INNLabel.getValue();
            insurer.AppendChild(doc.CreateElement("name", ns)).InnerText = NameLabel.getValue();
            root.AppendChild(doc.CreateElement("reportDate", ns)).InnerText = xsdDate(DateEdit);
            return XmlUtil.getXmlByteArray(doc, new UTF8Encoding(false), true, " ");
        }
    }
}
