using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using MelveLin.util;
using Courier.NET.engine;
using Courier.NET.VisualComponents;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.EmployeeInfo
{
    /// <summary>
    /// Сведения о застрахованном лице (сообщение 86, insuredPerson): СНИЛС, ФИО, дата рождения и, если
    /// сведения относятся к листку нетрудоспособности, номер ЭЛН
    /// </summary>
    [CourierDocForm]
    public class FSSEDOBenefitEmplInfoForm : FSSEDOBaseDocForm
    {
        public const string MESSAGE_TYPE = "86";

        public CourierTextBox SnilsEdit;
        public CourierTextBox LastNameEdit;
        public CourierTextBox FirstNameEdit;
        public CourierTextBox MiddleNameEdit;
        public CourierTextBox BirthDateEdit;
        public CourierTextBox LnCodeEdit;

        public FSSEDOBenefitEmplInfoForm()
        {
            DocType = "ФССЭДО";
            DocCode = "ИнфОЗастрЛице";
            DocVersion = "";
            Text = "Сведения о застрахованном лице";
            ClientSize = new Size(560, 300);

            SnilsEdit = field("СНИЛС", "snils", 14);
            SnilsEdit.CheckPattern = "^[0-9]{3}-?[0-9]{3}-?[0-9]{3}[ -]?[0-9]{2}$";
            LastNameEdit = field("Фамилия", "lastName", 60);
            FirstNameEdit = field("Имя", "firstName", 60);
            MiddleNameEdit = field("Отчество", "middleName", 60);
            BirthDateEdit = field("Дата рождения (ДД.ММ.ГГГГ)", "birthDate", 10);
            BirthDateEdit.CheckPattern = "^[0-9]{2}\\.[0-9]{2}\\.[0-9]{4}$";
            LnCodeEdit = field("Номер ЭЛН", "lnCode", 12);
            LnCodeEdit.CheckPattern = "^[0-9]{12}$";
            SnilsEdit.Required = LastNameEdit.Required = FirstNameEdit.Required = BirthDateEdit.Required = true;
        }

        private string fio()
        {
            return (LastNameEdit.getValue() + " " + FirstNameEdit.getValue() + " " + MiddleNameEdit.getValue()).Trim();
        }

        public override string generateDescription()
        {
            return FSSEDOReference.getSubjectFSS(MESSAGE_TYPE) + " " + fio();
        }

        public override void addExtraHeaders(XmlNode docXmlNode)
        {
            Document.addXmlDocHeader(docXmlNode, "InteractionType", "2", true);
            Document.addXmlDocHeader(docXmlNode, "MessageType", MESSAGE_TYPE, true);
            Document.addXmlDocHeader(docXmlNode, "СНИЛС", SnilsEdit.getValue(), true);
            Document.addXmlDocHeader(docXmlNode, "ФИО", fio(), true);
        }

        public override byte[] generateTransportXml()
        {
            string ns = FSSEDOSOAPBase.XML_NS_FSS_INTEGR_SEDO_V01_NS;
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "UTF-8", null));
            XmlElement root = (XmlElement)doc.AppendChild(doc.CreateElement("insuredPerson", ns));
            root.AppendChild(doc.CreateElement("snils", ns)).InnerText = new string(Array.FindAll(SnilsEdit.getValue().ToCharArray(), char.IsDigit));
            root.AppendChild(doc.CreateElement("lastName", ns)).InnerText = LastNameEdit.getValue();
            root.AppendChild(doc.CreateElement("firstName", ns)).InnerText = FirstNameEdit.getValue();
            if (!string.IsNullOrEmpty(MiddleNameEdit.getValue()))
                root.AppendChild(doc.CreateElement("middleName", ns)).InnerText = MiddleNameEdit.getValue();
            root.AppendChild(doc.CreateElement("birthDate", ns)).InnerText = xsdDate(BirthDateEdit);
            if (!string.IsNullOrEmpty(LnCodeEdit.getValue()))
                root.AppendChild(doc.CreateElement("lnCode", ns)).InnerText = LnCodeEdit.getValue();
            return XmlUtil.getXmlByteArray(doc, new UTF8Encoding(false), true, " ");
        }
    }
}
