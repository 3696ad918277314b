/*
 * Finishes editing of an unsubscription (ОтписЗастрМО) request. After the inherited edit handling,
 * it rebuilds the document XML with headers, stamps interaction type 2 and message type 4, and
 * stores the result as the document content. It then writes the form's transport XML to the file
 * store under the document's id and file name.
 */
using Courier.NET.engine;
using Courier.NET.VisualComponents;
using CourierNETLib.VisualComponents;
using Courier.NET.DB;
using System.Xml;
using System.Windows.Forms;
using MelveLin.GUI;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Subscription.employeeMO
{
    [CourierDocPlugin]
    public class FSSEDOEditUnsubEmplPlugin : FSSEDOEditSubEmplPlugin
    {
        protected override void init()
        {
            base.init();
            code = "ОтписЗастрМО";
        }

        protected override void afterEdit(CourierDocumentBaseForm form, XmlNode docnode)
        {
            base.afterEdit(form, docnode);

            // генерируем xml нашего вида, добавляем в него нужное, заменяем контент документа и генерируем транспортную версию
            XmlDocument doc = document.generateXmlHeaders(docnode);

            // Внутренний вид взаимодействия - запросы в ПФР
            document.addXmlDocHeader(document.getDocumentXmlNode(doc), "InteractionType", "2", true);
            // вид сообщения - запрос
            document.addXmlDocHeader(document.getDocumentXmlNode(doc), "MessageType", "4", true);

            document.updateDocContentXML(doc);

            // The form must implement IGeneratingTransportXml, because otherwise the cast yields
            // null and this call throws.
            engine.getFileStore().writeFile(document.Id, document.filename,
                (form as IGeneratingTransportXml).generateTransportXml());

        }
    }
}
