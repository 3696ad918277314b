/*
 * A SEDO form for message 15, an application to confirm the main type of economic activity. Its
 * insurer fields and its year, OKVED code and income share fields are all created by
 * OKVEDConfirmForm.addFields and handed back through out parameters. The engine calls
 * addExtraHeaders to put interaction type, message type and year into the document headers.
 * generateTransportXml reads the current field values into a statementPovedRequest element in the
 * FSS SEDO v01 namespace and returns it as UTF-8 bytes. generateDescription builds the list
 * caption from the same year field.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using MelveLin.util;
using Courier.NET.engine;
using Courier.NET.VisualComponents;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;
using CourierPluginNalogPFR.standard_plugins.fss.OKVED.util;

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

        public FSSEDOOKVEDConfirmForm()
        {
            DocType = "ФССЭДО";
            DocCode = "ОКВЭД_Заяв";
            DocVersion = "";
            Text = "Заявление о подтверждении основного вида экономической деятельности (СЭДО)";
            AutoScroll = true;
            ClientSize = new Size(560, 500);

            // This call is the only place the twelve text-box fields are assigned, so every other
            // method depends on the constructor having run it. The out arguments must stay in the
            // order addFields declares.
            OKVEDConfirmForm.addFields(this, "inn", "kpp", "ogrn", out RegNumLabel, out INNLabel, out KPPLabel, out OGRNLabel, out KodPodchLabel, out FIORukLabel,
                out FIOBuhLabel, out RegAddrLabel, out UrAddrLabel, out YearEdit, out OKVEDEdit, out IncomeShareEdit);

        }

        public override string generateDescription()
        {
            // For a year field holding 2024 this gives "…за 2024г."; an empty field gives "…за
            // г.".
            return "Заявление о подтверждении ОВЭД за " + YearEdit.getValue() + "г.";
        }

        public override void addExtraHeaders(XmlNode docXmlNode)
        {
            // The year header is taken from the same field as the year element in the transport
            // file, so the two always match.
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
            // regNumFund, inn and ogrn are always written, even when empty, while kpp and
            // incomeShare are omitted when blank.
            insurer.AppendChild(doc.CreateElement("regNumFund", ns)).InnerText = RegNumLabel.getValue();
            insurer.AppendChild(doc.CreateElement("inn", ns)).InnerText = INNLabel.getValue();
            // The getter is called twice here, once for the test and once for the value, both
            // times on the current text.
            if (!string.IsNullOrEmpty(KPPLabel.getValue()))
                insurer.AppendChild(doc.CreateElement("kpp", ns)).InnerText = KPPLabel.getValue();
            insurer.AppendChild(doc.CreateElement("ogrn", ns)).InnerText = OGRNLabel.getValue();
            root.AppendChild(doc.CreateElement("year", ns)).InnerText = YearEdit.getValue();
            root.AppendChild(doc.CreateElement("codeOKVED2", ns)).InnerText = OKVEDEdit.getValue();
            // incomeShare is optional: no element is written when the field is blank.
            if (!string.IsNullOrEmpty(IncomeShareEdit.getValue()))
                root.AppendChild(doc.CreateElement("incomeShare", ns)).InnerText = IncomeShareEdit.getValue();
            // UTF8Encoding(false) writes no byte order mark, so the bytes start directly with the
            // UTF-8 declaration added above.
            return XmlUtil.getXmlByteArray(doc, new UTF8Encoding(false), true, " ");
        }
    }
}
