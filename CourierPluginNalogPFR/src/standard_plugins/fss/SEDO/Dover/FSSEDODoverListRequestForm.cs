using System.Text;
using System.Xml;
using MelveLin.util;
using Courier.NET.DB;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Dover
{
    /// <summary>
    /// Запрос списка доверенностей, зарегистрированных в СФР (сообщение 202), по организации-владельцу
    /// </summary>
    public partial class FSSEDODoverListRequestForm
    {
        public byte[] generateTransportXml()
        {
            CourierAbonent local = Engine.LocalOrganization;
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement root = XmlUtil.AppendNodeWithNamespace(xmlDoc, "powerOfAttorneyListRequest", "urn:ru:fss:integration:types:mchd:v01", null);
            XmlNode owner = XmlUtil.AppendNode(root, "owner");
            XmlNode org = XmlUtil.AppendNode(owner, local.CardId.Length == 10 ? "legalOrganization" : "individual");
            XmlUtil.AppendNode(org, "inn", local.CardId);
            return XmlUtil.getXmlByteArray(xmlDoc, new UTF8Encoding(false), true, " ");
        }
    }
}
