/*
 * Builds the SOAP request for a benefits subscription. The constructor fixes the SOAP method
 * "putMessageRequest" and the interaction and message types. generateSOAPData takes the SOAP
 * template for that method and locates the first element under the body. It then appends a
 * "message" element holding a base64 inner XML document whose root is subscribeInsRequest, in the
 * namespace given by getContentNodeNS.
 */
using System;
using System.Text;
using System.Xml;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.util;
using CourierPluginNalogPFR.standard_plugins.fss.GOST;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits
{
  public class FSSEDOBenefitsRequest : FSSEDORequestBase
  {
    public FSSEDOBenefitsRequest(CourierAbonent currentAccount)
      : base(currentAccount)
    {
      SoapMethodName = "putMessageRequest";
      InteractionType = "2";
	  MessageType = "1";
    }

    public override string getContentNodeName()
    {
      return "subscribeInsRequest";
    }

    public override XmlDocument generateSOAPData()
    {
      XmlDocument docResult = generateSOAPTemplate(SoapMethodName);
	  RennefenLogger.infoDevMode("Болванка SOAP:\r\n" + docResult.OuterXml);
      XmlElement soapBody = FSSSOAPBase.getBodyNode(docResult);
      // This relies on the template body having at least one child, because the inner message is
      // appended to the first child.
      XmlNode packageNode = soapBody.ChildNodes[0];
      // Создаём внутреннее сообщение
      generateSOAPDataExtra(packageNode);
      return docResult;
    }

    protected override void generateSOAPDataExtra(XmlNode reqNode)
    {
      // The inner message is serialised to text before encoding, so it travels as an opaque string
      // rather than as child XML nodes.
      String internalMessage = generateInternalMessage();
      // Кодируем
      String enc = Convert.ToBase64String(Encoding.UTF8.GetBytes(internalMessage));
      // Добавляем в SOAP
      XmlUtil.AppendNodeWithNamespace(reqNode, "message", "", enc);
    }

    protected string generateInternalMessage()
    {
      // ВНУТРЕННЕЕ СООБЩЕНИЕ - НАЧАЛО
      XmlDocument intMess = new XmlDocument();
      // Тэг <subscribeInsRequest>
      XmlElement contentE = XmlUtil.AppendNodeWithNamespace(intMess,
        getContentNodeName(),
        getContentNodeNS(),
        null);
      
      // OuterXml of a freshly built XmlDocument carries no declaration, so a UTF-8 standalone
      // declaration is prepended by hand to match the UTF-8 bytes encoded by the caller.
      return "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\" ?>\r\n" + intMess.OuterXml;
    }
  }
}
