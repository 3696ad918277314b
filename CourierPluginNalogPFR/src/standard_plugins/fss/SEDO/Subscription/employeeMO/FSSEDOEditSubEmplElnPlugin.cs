using System.Text;
using System.IO;
using Courier.NET.engine;
using Courier.NET.VisualComponents;
using CourierNETLib.VisualComponents;
using Courier.NET.DB;
using System.Xml;
using System.Windows.Forms;
using MelveLin.GUI;
using MelveLin.util;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Subscription.employeeMO
{
    /// <summary>
    /// Регистр документов ЭЛН работников страхователя
    /// </summary>
    [CourierDocPlugin]
    public class FSSEDOEditSubEmplElnPlugin : FSSEDOEditSubEmplPlugin
    {
        protected override void init()
        {
            base.init();
            code = "5"; // вид документа - Запрос регистра документов ЭЛН
        }

        /// <summary>
        /// Order matters here. Headers are added to the regenerated XML, which is saved as the
        /// content, and only then is the transport file written from the form.
        /// </summary>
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

            // Overwrites the stored file under the document's name with the transport version. The
            // form must implement IGeneratingTransportXml.
            engine.getFileStore().writeFile(document.Id, document.filename,
                (form as IGeneratingTransportXml).generateTransportXml());
        }

        /// <summary>
        /// Every lnState element, in any namespace, gets a desc attribute with the readable status
        /// name.
        /// </summary>
        protected override XmlDocument fixDocumentXml(XmlDocument xml)
        {
            xml = base.fixDocumentXml(xml);

            // проставляем расшифровку статусов ЭЛН
            XmlNodeList statesNodes = xml.GetElementsByTagName("lnState", "*");
            foreach (XmlNode stateNode in statesNodes)
            {
                XmlUtil.setAttrValue(stateNode, "desc", FSSEDOReference.getElnState(stateNode.InnerText));
            }
            return xml;
        }

        /// <summary>
        /// Получить документ в формате для предпросмотра
        /// </summary>
        /// <returns></returns>
        protected override XmlDocument getPreviewDocXMLContent()
        {
            XmlDocument xml = base.getPreviewDocXMLContent();
            // The preview shows the status descriptions as well.
            return fixDocumentXml(xml);
        }

        /// <summary>
        /// Дополняем содержимое документа расшифровкой статусов ЭЛН
        /// </summary>
        /// <returns></returns>
        protected override byte[] fixDocContent()
        {
            // Считываем текущий документ
            byte[] xmlBytes = document.getFile();
            XmlDocument doc = new XmlDocument();
            // The stored file must be well-formed XML or loading throws.
            doc.Load(new MemoryStream(xmlBytes));

            // Преобразуем его и формируем обратно массив байтов
            byte[] xmlResult = XmlUtil.getXmlByteArray(fixDocumentXml(doc),
                                            System.Text.Encoding.UTF8, false, " ");
            // Written back as UTF-8 with the status descriptions added.
            return xmlResult;
        }
    }
}
