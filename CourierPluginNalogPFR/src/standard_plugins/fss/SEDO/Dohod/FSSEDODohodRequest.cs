/*
 * Builds the outgoing SOAP request whose payload is a small inner XML message sent as Base64 text.
 * generateSOAPData builds the template for SoapMethodName and finds the request element inside
 * Body. It then calls generateSOAPDataExtra, which serializes the message from
 * generateInternalMessage, encodes it and appends it as a "message" child. The constructor sets
 * SoapMethodName, which the template depends on.
 */
using System;
using System.Text;
using System.Xml;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;
using CourierPluginNalogPFR.standard_plugins.fss.GOST;
using Courier.NET.DB;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.Dohod.Inquiry;
using MelveLin.util;
using System.Windows.Forms;
using Courier.NET.engine;
#pragma warning disable 612
namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Dohod
{
    /// <summary>
    /// Класс для формирования запроса "Заявление о получении справки о состоянии расчетов"
    /// </summary>
    public class FSSEDODohodRequest : FSSEDORequestBase
    {
        

        #region Constructors
        public FSSEDODohodRequest(CourierAbonent currentAccount)
            : base(currentAccount)
        {
            SoapMethodName = "putMessageRequest";
            InteractionType = "2";
            MessageType = "1";
        }
        #endregion

        #region Override methods

        public override string getContentNodeName()
        {
            return "subscribeInsRequest";
        }

        public override XmlDocument generateSOAPData()
        {
            XmlDocument soapDoc = generateSOAPTemplate(SoapMethodName);
            RennefenLogger.infoDevMode("Болванка SOAP:\r\n" + soapDoc.OuterXml);
            XmlElement body = FSSSOAPBase.getBodyNode(soapDoc);
            // Relies on the template placing the request element as the first child of Body; the
            // encoded message is appended there.
            XmlNode reqNode = body.ChildNodes[0];
            generateSOAPDataExtra(reqNode);
            return soapDoc;
        }

        protected override void generateSOAPDataExtra(XmlNode reqNode)
        {
            // Добавление конкретного кода запроса в request
            string messageXml = generateInternalMessage();
            // Encoded from UTF-8 bytes so the payload matches the encoding named in the
            // declaration that generateInternalMessage prepends.
            string message64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(messageXml));

            XmlUtil.AppendNodeWithNamespace(reqNode, "message", "", message64);

        }

        protected string generateInternalMessage()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement refEl = XmlUtil.AppendNodeWithNamespace(doc, getContentNodeName(), getContentNodeNS());

            // OuterXml of a document with no declaration node carries no declaration, so one is
            // prepended as text.
            return "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\" ?>\r\n" + doc.OuterXml;
        }
        #endregion
    }
}
