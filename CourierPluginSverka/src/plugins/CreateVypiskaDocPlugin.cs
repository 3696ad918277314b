/*
 * Builds a statement in reply to an invitation. The statement is inserted with invitationDoc as
 * the parent, then the ИмяКниги header with bookName is added and written back to the document
 * content. Callers set the public fields before createDoc.
 */
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.transport;
using CourierPluginSverka.documents;

namespace CourierPluginSverka.plugins
{
    /// <summary>
    /// Создание ответной выписки по принятому приглашению (invitationDoc): выписка из книги
    /// bookName отправляется пригласившему (Recipient) в той же цепочке документооборота.
    /// </summary>
    [CourierDocPlugin]
    public class CreateVypiskaDocPlugin : CreateSverkaDocPlugin
    {
        public CourierDocument invitationDoc;
        public VypiskaXmlDocument vypiska;
        public string bookName;

        protected override void init()
        {
            base.init();
            code = SverkaDocPlugin.SVERKA_VYPISKA_DOC_CODE;
        }

        public override int? createDoc(string doctype, string code, string version, CourierDocument docToClone)
        {
            int id = insertSverkaDoc(doctype, code, version, vypiska,
                SverkaReference.getDescription(SverkaConsts.EXCH_SVERKA_CODE, SverkaConsts.TRANS_SVERKA_INVITE_PROCESS_RESULT_CODE, SverkaConsts.DOCTYPE_SVERKA_VYPISKA_CODE), invitationDoc);
            System.Xml.XmlNode docNode = document.getDocumentXmlNode();
            document.addXmlDocHeader(docNode, "ИмяКниги", bookName, true);
            // Writes the edited XML back; without this step the ИмяКниги header added above would
            // not be saved.
            document.updateDocContentXML(docNode.OwnerDocument);
            return id;
        }
    }
}
