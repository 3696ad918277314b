/*
 * Handles incoming payment status notices with code "110" by copying fields from the message into
 * headers of the document's own XML. After the base headers are added, values under
 * paymentStatusNotice are read with local-name XPath, so namespace prefixes do not matter. The
 * headers are added to the document XML root, and the modified XML is then stored back on the
 * document.
 */
using System;
using System.Xml;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.util;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.PaymentStatusNotice
{
  [CourierDocPlugin]
  public class FSSEDOPaymentStatusNoticeExchangeDocPlugin : FSSEDOIncomingDocExchangePlugin
  {
    protected override void init()
    {
      base.init();

      code = "110";
    }

    protected override void addExtraHeaders(XmlDocument xmlBody)
    {
      base.addExtraHeaders(xmlBody);
      XmlNode root = document.getDocumentXmlNode();

      // The raw noticeType is not stored; it is passed through FSSEDOReference.getNoticeState to
      // produce the ТипСообщ value.
      string noticeType = xmlBody.getXpathNodeTextValue(
        "//*[local-name()='paymentStatusNotice']/*[local-name()='paymentNotice']"
        + "/*[local-name()='noticeType']");

      document.addXmlDocHeader(root, "НомерСтрокиРеестра",
        xmlBody.getXpathNodeTextValue("//*[local-name()='paymentStatusNotice']/*[local-name()='paymentNotice']"
        + "/*[local-name()='batchNo']"), true);
      document.addXmlDocHeader(root, "НомерПроц",
        xmlBody.getXpathNodeTextValue("//*[local-name()='paymentStatusNotice']/*[local-name()='paymentNotice']"
        + "/*[local-name()='socialAssistNum']"), true);
      document.addXmlDocHeader(root, "ТипСообщ",
        FSSEDOReference.getNoticeState(noticeType), true);
      document.addXmlDocHeader(root, "СНИЛС", xmlBody.getXpathNodeTextValue(
        "//*[local-name()='paymentStatusNotice']/*[local-name()='person']"
        + "/*[local-name()='snils']"), true);

      String xpath = "//*[local-name()='paymentStatusNotice']/*[local-name()='person']/";
      // The name is built as secondName, firstName and patronymic joined by spaces, and Trim
      // removes only outer spaces. For example, "A", "B" and an empty patronymic give "A B", while
      // an empty middle part would still leave a double space.
      document.addXmlDocHeader(root, "ФИО",
        (xmlBody.getXpathNodeTextValue(xpath + "*[local-name()='secondName']") + " "
        + xmlBody.getXpathNodeTextValue(xpath + "*[local-name()='firstName']") + " "
        + xmlBody.getXpathNodeTextValue(xpath + "*[local-name()='patronymic']")).Trim(), true);
      // Writing the owner document back is what carries all headers added above into the
      // document's stored XML.
      document.updateDocContentXML(root.OwnerDocument);
    }
  }
}
