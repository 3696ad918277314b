/*
 * Form for the ОВЭД confirmation statement, whose transport XML is a ready SOAP 1.1 envelope for
 * the service. The constructor lays out the fields with addFields and removes the standard header
 * group. generateTransportXml builds Envelope, an empty Header and Body, and declares the ns1
 * prefix for NS. Body gets the node from generateRequestNode. That node is
 * OKVEDConfirmationRequestType (system and insurer info) serialized under the root
 * okvedConfirmRequest, with year, codeOKVED2 and, if filled, incomeShare appended after it.
 * Subclasses can override generateRequestNode or generateTransportXml, since both are virtual.
 */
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
        /// <summary>
        /// Namespace of the okvedConfirmRequest root; FSSOKVEDRequest uses it for the ns1 operation
        /// elements too.
        /// </summary>
        public const string NS = "http://ws.fss.ru/services/okvedconfirm";

        /// <summary>
        /// All twelve boxes are created by addFields through its out parameters; the ones named
        /// Label are read-only.
        /// </summary>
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

        public OKVEDConfirmForm()
        {
            DocType = "ФСС";
            DocCode = "ОКВЭД_Заяв";
            DocVersion = "";
            Text = "Заявление о подтверждении основного вида экономической деятельности";
            StartPosition = FormStartPosition.CenterParent;
            AutoScroll = true;
            ClientSize = new Size(560, 500);

            // The INN, KPP and OGRN tags are passed in because the СЭДО form reuses the layout
            // with tags of its own.
            addFields(this, "INN", "KPP", "OGRN", out RegNumLabel, out INNLabel, out KPPLabel, out OGRNLabel, out KodPodchLabel, out FIORukLabel,
                out FIOBuhLabel, out RegAddrLabel, out UrAddrLabel, out YearEdit, out OKVEDEdit, out IncomeShareEdit);
            // the statement goes to the fund: the tax office, payer and signer of the document form's header are not asked
            if (headerGroupBox != null)
                Controls.Remove(headerGroupBox);

        }

        /// <summary>
        /// Поля заявления одно под другим: реквизиты страхователя (только для чтения), год, код ОКВЭД2 и доля
        /// доходов. Их же строит заявление для СЭДО (FSSEDOOKVEDConfirmForm) со своими тегами ИНН, КПП и ОГРН.
        /// </summary>
        public static void addFields(Control form, string innTag, string kppTag, string ogrnTag, out CourierTextBox regNum, out CourierTextBox inn,
            out CourierTextBox kpp, out CourierTextBox ogrn, out CourierTextBox kodPodch, out CourierTextBox fioRuk, out CourierTextBox fioBuh,
            out CourierTextBox regAddr, out CourierTextBox urAddr, out CourierTextBox year, out CourierTextBox okved, out CourierTextBox incomeShare)
        {
            // The lambda captures row and advances it on every call, so the field order below is
            // the order on screen.
            int row = 0;
            Func<string, string, int, bool, CourierTextBox> field = (title, tag, maxLength, readOnly) =>
            {
                // Rows are 30 px apart from y=36, so the first field sits at 36, the second at 66
                // and the twelfth (incomeShare) at 36+11*30=366; the label is set 3 px lower to
                // line up with the box text.
                int y = 36 + row++ * 30;
                form.Controls.Add(new Label() { Text = title + ":", Location = new Point(12, y + 3), Size = new Size(230, 18) });
                CourierTextBox box = new CourierTextBox() { Location = new Point(250, y), Width = 290, MaxLength = maxLength, XmlTagName = tag, Description = title, ReadOnly = readOnly };
                // Empty boxes pass the form check; only year and okved are made required below.
                box.DontCheckEmpty = true;
                form.Controls.Add(box);
                return box;
            };
            // The registration number is limited to 10 characters; the other insurer fields allow
            // 90.
            regNum = field("Рег. номер страхователя", "regNumFund", 10, true);
            inn = field("ИНН", innTag, 12, true);
            kpp = field("КПП", kppTag, 90, true);
            ogrn = field("ОГРН", ogrnTag, 90, true);
            kodPodch = field("Код подчиненности", "codeTerrOrg", 90, true);
            fioRuk = field("Руководитель", "chief", 90, true);
            fioBuh = field("Главный бухгалтер", "accountant", 90, true);
            regAddr = field("Адрес регистрации", "addressReg", 90, true);
            urAddr = field("Юридический адрес", "addressUr", 90, true);
            year = field("Год", "year", 4, false);
            year.CheckPattern = "^[0-9]{4}$";
            // The default is the previous calendar year, and the user can change it.
            year.setValue((DateTime.Today.Year - 1).ToString());
            okved = field("Код ОКВЭД2 основного вида деятельности", "codeOKVED2", 8, false);
            // Two digits, then up to two groups of a dot with one or two digits: "62", "62.01" and
            // "62.01.1" match, while "62.011" or "6.2" do not; MaxLength 8 fits "62.01.11".
            okved.CheckPattern = "^[0-9]{2}(\\.[0-9]{1,2}){0,2}$";
            // No pattern is set, so any text up to 6 characters is accepted, and an empty value is
            // left out of the request.
            incomeShare = field("Доля доходов от этого вида, %", "incomeShare", 6, false);
            year.Required = okved.Required = true;
        }


        /// <summary>
        /// Заявление в формате сервиса ОВЭД
        /// </summary>
        public OKVEDConfirmationRequestType generateRequest()
        {
            // Only system and insurer data go through the serialized type; the year, the code and
            // the share are added as XML in generateRequestNode.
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
            // Serializes into a separate document through a navigator writer, with the root
            // renamed to okvedConfirmRequest in NS.
            using (XmlWriter w = tmp.CreateNavigator().AppendChild())
                new XmlSerializer(typeof(OKVEDConfirmationRequestType), new XmlRootAttribute("okvedConfirmRequest") { Namespace = NS }).Serialize(w, generateRequest());
            // A deep import is needed because a node from tmp cannot be appended to owner
            // directly.
            XmlElement node = (XmlElement)owner.ImportNode(tmp.DocumentElement, true);
            // These elements are appended after the serialized children, so they come last in the
            // request.
            node.AppendChild(owner.CreateElement("year")).InnerText = YearEdit.getValue();
            node.AppendChild(owner.CreateElement("codeOKVED2")).InnerText = OKVEDEdit.getValue();
            if (!string.IsNullOrEmpty(IncomeShareEdit.getValue()))
                node.AppendChild(owner.CreateElement("incomeShare")).InnerText = IncomeShareEdit.getValue();
            return node;
        }

        public virtual byte[] generateTransportXml()
        {
            XmlDocument doc = new XmlDocument();
            // SOAP 1.1 envelope namespace with the soapenv prefix.
            XmlElement env = (XmlElement)doc.AppendChild(doc.CreateElement("soapenv", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/"));
            // Declares ns1 on the envelope so the service namespace has a prefix throughout the
            // message.
            env.SetAttribute("xmlns:ns1", NS);
            env.AppendChild(doc.CreateElement("soapenv", "Header", "http://schemas.xmlsoap.org/soap/envelope/"));
            XmlElement body = (XmlElement)env.AppendChild(doc.CreateElement("soapenv", "Body", "http://schemas.xmlsoap.org/soap/envelope/"));
            body.AppendChild(generateRequestNode(doc));
            // The message is written as UTF-8 without a byte order mark.
            return XmlUtil.getXmlByteArray(doc, new UTF8Encoding(false), true, " ");
        }
    }
}
