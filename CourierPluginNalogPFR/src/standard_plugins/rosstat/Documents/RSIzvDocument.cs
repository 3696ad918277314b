/*
 * Builds the notice XML (извещение) that acknowledges a received container. getXml creates a new
 * document on each call. It adds sender details from the container and contragent, the exchange
 * id, the receipt time, and each signed document with its Base64 signatures, then recipient
 * details from the local organization. The helper methods write into the xml field that getXml
 * sets, so they are used only from within getXml.
 */
using System;
using System.Xml;
using MelveLin.transport;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.rosstat.Documents
{
    public class RSIzvDocument
    {
        protected MelveLin.transport.RSUniContainer container;
        protected CourierAbonent contragent;
        /// <summary>
        /// Defaults to construction time and can be changed before getXml; it is written in the
        /// sortable yyyy-MM-ddTHH:mm:ss pattern.
        /// </summary>
        public DateTime rcptDate = DateTime.Now;
        private XmlNode root = null;
        private XmlDocument xml = null;

        public RSIzvDocument(MelveLin.transport.RSUniContainer container, CourierAbonent contragent)
        {
            this.container = container;
            this.contragent = contragent;
        }

        protected void addAbonentInfoNode(XmlNode posylkaNode, string nodeName, UniFormatAbonent abn, string abnName, string naturalId)
        {
            XmlNode node = xml.CreateElement(nodeName);
            posylkaNode.AppendChild(node);
            XmlUtil.AppendNode(node, "идентификатор", abn.subjectIdentifier);
            XmlUtil.AppendNode(node, "натуральныйИдентификатор", naturalId);
            XmlUtil.AppendNode(node, "тип", abn.subjectType);
            XmlUtil.AppendNode(node, "название", abnName);
        }

        public XmlDocument getXml()
        {
            xml = new XmlDocument();
            root = xml.CreateElement("извещение");
            xml.AppendChild(root);
            XmlNode posylkaNode = XmlUtil.AppendNode(root, "посылка", null);
            root.AppendChild(posylkaNode);
            // Children of посылка follow this order: отправитель, документы, датаВремяПолучения,
            // and finally получатель after the document loop.
            addAbonentInfoNode(posylkaNode, "отправитель", container.Sender, contragent.Name, contragent.code);
            XmlNode docsNode = XmlUtil.AppendNode(posylkaNode, "документы", null);
            XmlUtil.AppendNode(posylkaNode, "датаВремяПолучения", rcptDate.ToString("s"));
            // The exchange id goes inside документы, ahead of the individual документ entries.
            XmlUtil.AppendNode(docsNode, "идентификаторДокументооборота", container.ExchangeId);
            foreach (UniFormDocument doc in container.Docs)
            {
                // Documents with no signatures are left out of the notice.
                if (doc.SignList.Count == 0)
                {
                    continue;
                }
                addDocumentInfo(docsNode, doc);
            }
            // The recipient is read by casting the container to UniFormatContainer; a container of
            // another type makes the cast throw InvalidCastException.
            addAbonentInfoNode(posylkaNode, "получатель", ((UniFormatContainer)container).Recipient, CourierEngine.Instance.LocalOrganization.Name, CourierEngine.Instance.LocalOrganization.code);
            return xml;
        }

        protected XmlNode addDocumentInfo(XmlNode docsNode, UniFormDocument doc)
        {
            XmlNode docNode = XmlUtil.AppendNode(docsNode, "документ", null);
            XmlUtil.setAttrValue(docNode, "идентификаторДокумента", doc.DocGUID);

            foreach (DigitalSignInfo dsi in doc.SignList)
            {
                // Each signature becomes Base64 with a line break every 76 characters, in its own
                // подпись element with a роль attribute.
                string signBase64 = Convert.ToBase64String(dsi.SignData, Base64FormattingOptions.InsertLineBreaks);
                XmlNode signNode = XmlUtil.AppendNode(docNode, "подпись", signBase64);
                XmlUtil.setAttrValue(signNode, "роль", dsi.Role);
            }
            return docNode;
        }
    }
}
