using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using MelveLin.util;
using Courier.NET.engine;
using Courier.NET.VisualComponents;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.OKVED
{
    /// <summary>
    /// Заявление о подтверждении основного вида экономической деятельности для отправки по СЭДО
    /// (сообщение 15, statementPovedRequest): реквизиты страхователя, год, код ОКВЭД2, доля доходов
    /// </summary>
    [CourierDocForm]
    public class FSSEDOOKVEDConfirmForm : FSSEDOBaseDocForm
    {
        public const string MESSAGE_TYPE = "15";

        public CourierTextBox RegNumLabel;
        public CourierTextBox INNLabel;
        public CourierTextBox KPPLabel;
        public CourierTextBox OGRNLabel;
        public CourierTextBox KodPodchLabel;
        public CourierTextBox FIORukLabel;
        public CourierTextBox FIOBuhLabel;
        public CourierTextBox RegAddrLabel;
        public CourierTextBox UrAddrLabel;
        public CourierTextBox YearEdit;
        public CourierTextBox OKVEDEdit;
        public CourierTextBox IncomeShareEdit;
        private int row = 0;

        public FSSEDOOKVEDConfirmForm()
        {
            DocType = "ФССЭДО";
            DocCode = "ОКВЭД_Заяв";
            DocVersion = "";
            Text = "Заявление о подтверждении основного вида экономической деятельности (СЭДО)";
            AutoScroll = true;
            ClientSize = new Size(560, 500);

            RegNumLabel = field("Рег. номер страхователя", "regNumFund", 10, true);
            INNLabel = field("ИНН", "inn", 12, true);
            KPPLabel = field("КПП", "kpp", 90, true);
            OGRNLabel = field("ОГРН", "ogrn", 90, true);
            KodPodchLabel = field("Код подчиненности", "codeTerrOrg", 90, true);
            FIORukLabel = field("Руководитель", "chief", 90, true);
            FIOBuhLabel = field("Главный бухгалтер", "accountant", 90, true);
            RegAddrLabel = field("Адрес регистрации", "addressReg", 90, true);
            UrAddrLabel = field("Юридический адрес", "addressUr", 90, true);
            YearEdit = field("Год", "year", 4, false);
            YearEdit.CheckPattern = "^[0-9]{4}$";
            YearEdit.setValue((DateTime.Today.Year - 1).ToString());
            OKVEDEdit = field("Код ОКВЭД2 основного вида деятельности", "codeOKVED2", 8, false);
            OKVEDEdit.CheckPattern = "^[0-9]{2}(\\.[0-9]{1,2}){0,2}$";
            IncomeShareEdit = field("Доля доходов от этого вида, %", "incomeShare", 6, false);
            YearEdit.Required = OKVEDEdit.Required = true;

        }

        private CourierTextBox field(string title, string tag, int maxLength, bool readOnly)
        {
            int y = 36 + row * 30;
            Controls.Add(new Label() { Text = title + ":", Location = new Point(12, y + 3), Size = new Size(230, 18) });
            CourierTextBox box = new CourierTextBox() { Location = new Point(250, y), Width = 290, MaxLength = maxLength, XmlTagName = tag, Description = title, ReadOnly = readOnly };
            box.DontCheckEmpty = true;
            Controls.Add(box);
            row++;
            return box;
        }

        public override string generateDescription()
        {
            return "Заявление о подтверждении ОВЭД за " + YearEdit.getValue() + "г.";
        }

        public override void addExtraHeaders(XmlNode docXmlNode)
        {
            Document.addXmlDocHeader(docXmlNode, "InteractionType", "2", true);
            Document.addXmlDocHeader(docXmlNode, "MessageType", MESSAGE_TYPE, true);
            Document.addXmlDocHeader(docXmlNode, "Год", YearEdit.getValue(), true);
        }

        public override byte[] generateTransportXml()
        {
            string ns = FSSEDOSOAPBase.XML_NS_FSS_INTEGR_SEDO_V01_NS;
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "UTF-8", null));
            XmlElement root = (XmlElement)doc.AppendChild(doc.CreateElement("statementPovedRequest", ns));
            XmlElement insurer = (XmlElement)root.AppendChild(doc.CreateElement("insurer", ns));
            insurer.AppendChild(doc.CreateElement("regNumFund", ns)).InnerText = RegNumLabel.getValue();
            insurer.AppendChild(doc.CreateElement("inn", ns)).InnerText = INNLabel.getValue();
            if (!string.IsNullOrEmpty(KPPLabel.getValue()))
                insurer.AppendChild(doc.CreateElement("kpp", ns)).InnerText = KPPLabel.getValue();
            insurer.AppendChild(doc.CreateElement("ogrn", ns)).InnerText = OGRNLabel.getValue();
            root.AppendChild(doc.CreateElement("year", ns)).InnerText = YearEdit.getValue();
            root.AppendChild(doc.CreateElement("codeOKVED2", ns)).InnerText = OKVEDEdit.getValue();
            if (!string.IsNullOrEmpty(IncomeShareEdit.getValue()))
                root.AppendChild(doc.CreateElement("incomeShare", ns)).InnerText = IncomeShareEdit.getValue();
            return XmlUtil.getXmlByteArray(doc, new UTF8Encoding(false), true, " ");
        }
    }
}
