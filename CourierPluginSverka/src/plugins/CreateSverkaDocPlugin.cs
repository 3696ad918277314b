using System.Text;
using System.Xml;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.util;
using CourierPluginSverka.documents;

namespace CourierPluginSverka.plugins
{
    /// <summary>
    /// Общее для создания документов сверки без формы: документ вида Сверка с готовым XML
    /// (приглашение, выписка, результат) записывается от текущей организации получателю, с
    /// заголовками из XML и файлом в хранилище. Документ готов к подписи (CHECKED).
    /// </summary>
    public abstract class CreateSverkaDocPlugin : DefaultCreateDocPlugin
    {
        public CourierAbonent Recipient;

        protected override void init()
        {
            docType = SverkaDocPlugin.SVERKA_DOC_TYPE;
            version = SverkaDocPlugin.CURRENT_INVITATION_VERSION;
        }

        /// <summary>
        /// Вставляет документ; related - документ, на который он отвечает (его цепочка и
        /// идентификатор документооборота), null - начало новой цепочки.
        /// </summary>
        protected int insertSverkaDoc(string doctype, string code, string version, SverkaXmlDocBase xmlDoc, string description, CourierDocument related)
        {
            XmlDocument content = xmlDoc.getXmlDocument() ?? xmlDoc.generateXml();
            document = new CourierDocument(engine.getDBConnection(), engine);
            document.init(doctype, code, version, xmlDoc.idFile + ".xml", description,
                engine.LocalOrganization.Id, Recipient.Id, "CHECKED");
            if (related != null)
            {
                document.relatedDocId = related.Id;
                document.relatedOriginalDocId = related.relatedOriginalDocId;
                document.GUID = related.GUID;
            }
            else
                document.GUID = TextUtils.getGUIDNoDashes();
            document.insert();
            if (related == null)
            {
                document.relatedDocId = document.relatedOriginalDocId = document.Id;
                document.update();
            }
            XmlDocument headers = document.generateXmlHeaders();
            XmlNode docNode = document.getDocumentXmlNode(headers);
            xmlDoc.addXmlHeaders(document, docNode);
            document.insertDocContentXML(headers);
            engine.getFileStore().writeFile(document.Id, document.filename,
                XmlUtil.getXmlByteArray(content, Encoding.GetEncoding(1251), false, " "));
            document.addDocHistoryItem("INFO", "CREATEDOC", "Документ создан");
            return document.Id;
        }
    }
}
