using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using MelveLin.util;
using Courier.NET.engine;
using Courier.NET.VisualComponents;
using CourierNETLib.VisualComponents;
using CourierPluginNalogPFR.FSSOkved;

namespace CourierPluginNalogPFR.standard_plugins.fss.OKVED.util
{
    /// <summary>
    /// Заявление о подтверждении основного вида экономической деятельности (ОВЭД): реквизиты страхователя,
    /// год, код ОКВЭД2 и доля доходов. Транспортный XML - SOAP-сообщение okvedConfirmRequest.
    /// </summary>
    [CourierDocForm]
    public class OKVEDConfirmForm : CourierExtDocForm, IGeneratingTransportXml
    {
        public const string NS = "http://ws.fss.ru/services/okvedconfirm";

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

        public OKVEDConfirmForm()
        {
            DocType = "ФСС";
            DocCode = "ОКВЭД_Заяв";
            DocVersion = "";
            Text = "Заявление о подтверждении основного вида экономической деятельности";
            StartPosition = FormStartPosition.CenterParent;
            AutoScroll = true;
            ClientSize = new Size(560, 500);

            RegNumLabel = field("Рег. номер страхователя", "regNumFund", 10, true);
            INNLabel = field("ИНН", "INN", 12, true);
            KPPLabel = field("КПП", "KPP", 90, true);
            OGRNLabel = field("ОГРН", "OGRN", 90, true);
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
            // the statement goes to the fund: the tax office, payer and signer of the document form's header are not asked
            if (headerGroupBox != null)
                Controls.Remove(headerGroupBox);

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


        /// <summary>
        /// Заявление в формате сервиса ОВЭД
        /// </summary>
        public OKVEDConfirmationRequestType generateRequest()
        {
            OKVEDConfirmationRequestType req = new OKVEDConfirmationRequestType();
            req.systemInfo = FSSOKVEDBase.generateSystemInfo();
            req.insurerInfo = new insurerInfoType()
            {
                regNumFund = RegNumLabel.getValue(),
                codeTerrOrg = KodPodchLabel.getValue(),
                INN = INNLabel.getValue(),
                OGRN = OGRNLabel.getValue(),
                KPP = KPPLabel.getValue()
            };
            return req;
        }

        /// <summary>
        /// Тело заявления: сериализованный запрос с годом, кодом ОКВЭД2 и долей доходов
        /// </summary>
        protected virtual XmlElement generateRequestNode(XmlDocument owner)
        {
            XmlDocument tmp = new XmlDocument();
            using (XmlWriter w = tmp.CreateNavigator().AppendChild())
                new XmlSerializer(typeof(OKVEDConfirmationRequestType), new XmlRootAttribute("okvedConfirmRequest") { Namespace = NS }).Serialize(w, generateRequest());
            XmlElement node = (XmlElement)owner.ImportNode(tmp.DocumentElement, true);
            node.AppendChild(owner.CreateElement("year")).InnerText = YearEdit.getValue();
            node.AppendChild(owner.CreateElement("codeOKVED2")).InnerText = OKVEDEdit.getValue();
            if (!string.IsNullOrEmpty(IncomeShareEdit.getValue()))
                node.AppendChild(owner.CreateElement("incomeShare")).InnerText = IncomeShareEdit.getValue();
            return node;
        }

        public virtual byte[] generateTransportXml()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement env = (XmlElement)doc.AppendChild(doc.CreateElement("soapenv", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/"));
            env.SetAttribute("xmlns:ns1", NS);
            env.AppendChild(doc.CreateElement("soapenv", "Header", "http://schemas.xmlsoap.org/soap/envelope/"));
            XmlElement body = (XmlElement)env.AppendChild(doc.CreateElement("soapenv", "Body", "http://schemas.xmlsoap.org/soap/envelope/"));
            body.AppendChild(generateRequestNode(doc));
            return XmlUtil.getXmlByteArray(doc, new UTF8Encoding(false), true, " ");
        }
    }
}
