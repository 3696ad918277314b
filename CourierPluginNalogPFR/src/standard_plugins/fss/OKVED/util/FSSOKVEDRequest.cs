using System.Xml;

namespace CourierPluginNalogPFR.standard_plugins.fss.OKVED.util
{
    /// <summary>
    /// Запрос к сервису подтверждения ОВЭД (болванка SOAP с префиксом ns1 сервиса)
    /// </summary>
    public class FSSOKVEDRequest : FSSOKVEDBase
    {
        public override XmlDocument generateSOAPTemplate(string methodName)
        {
            XmlDocument doc = base.generateSOAPTemplate(methodName);
            XmlElement body = getBodyNode(doc);
            body.AppendChild(doc.CreateElement("ns1", methodName, OKVEDConfirmForm.NS));
            return doc;
        }

        protected override void parseData()
        {
        }
    }
}
