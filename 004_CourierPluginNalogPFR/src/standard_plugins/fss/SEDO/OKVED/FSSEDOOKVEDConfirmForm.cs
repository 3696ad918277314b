using System.Text;
using System.Xml;
using MelveLin.util;
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.fss.OKVED.util;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.OKVED
{
    /// <summary>
    /// Заявление о подтверждении ОВЭД для отправки по СЭДО (сообщение 15, statementPovedRequest)
    /// </summary>
    [CourierDocForm]
    public class FSSEDOOKVEDConfirmForm : OKVEDConfirmForm
    {
        public FSSEDOOKVEDConfirmForm()
        {
            DocType = "ФССЭДО";
            DocCode = "ОКВЭД_Заяв";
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
