/*
 * Builds the body of a message-read confirmation. The root confirmMessageReadRequest is in the
 * SEDO ARM v01 namespace and holds a uuids element with exactly one uuid child carrying the given
 * value.
 */
using System.Xml;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.util;
using CourierPluginNalogPFR.standard_plugins.fss.GOST;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Confirm
{
  public class FSSEDOReadConfirmRequest
  {
    public static XmlDocument generateConfirmation(string uuid)
    {
      XmlDocument xmlDoc = new XmlDocument();

      XmlElement root = XmlUtil.AppendNodeWithNamespace(xmlDoc, "confirmMessageReadRequest",
        "http://www.fss.ru/integration/types/sedo/arm/v01", null);

      // Only one uuid is written per call, so confirming several messages needs several documents.
      XmlElement uuidsNode = XmlUtil.AppendNodeWithNamespace(root, "uuids", "",
      null);

      XmlUtil.AppendNode(uuidsNode, "uuid", uuid);

      return xmlDoc;
    }
  }
}
