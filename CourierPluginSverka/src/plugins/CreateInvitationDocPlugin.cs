/*
 * Builds an invitation document from the public fields set before createDoc. The invitation is
 * inserted with no parent document. When vypiska is given, its XML is attached as a windows-1251
 * file named after idFile with the "выписка" kind, and its totals are written into the document
 * headers. When Contragent is set, a history entry naming it is added.
 */
using System.Text;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.transport;
using MelveLin.util;
using CourierPluginSverka.documents;

namespace CourierPluginSverka.plugins
{
    /// <summary>
    /// Создание приглашения к сверке по книге: приглашение (invitation) от налогоплательщика
    /// (Taxpayer) контрагенту (Recipient) начинает новую цепочку документооборота; выписка из книги
    /// (vypiska) прикладывается к нему вложением вида "выписка", ее итоги - в заголовки приглашения.
    /// </summary>
    [CourierDocPlugin]
    public class CreateInvitationDocPlugin : CreateSverkaDocPlugin
    {
        public CourierAbonent Contragent;
        public CourierAbonent Taxpayer;
        public InvitationXmlDocument invitation;
        public VypiskaXmlDocument vypiska;

        protected override void init()
        {
            base.init();
            code = SverkaDocPlugin.SVERKA_INVITATION_DOC_CODE;
        }

        public override int? createDoc(string doctype, string code, string version, CourierDocument docToClone)
        {
            int id = insertSverkaDoc(doctype, code, version, invitation,
                SverkaReference.getDescription(SverkaConsts.EXCH_SVERKA_CODE, SverkaConsts.TRANS_SVERKA_INVITE_CODE, SverkaConsts.DOCTYPE_SVERKA_INVITE_CODE), null);
            if (vypiska != null)
            {
                // The XML is generated only when the statement has none yet, so an already built
                // one is attached as is.
                if (vypiska.getXmlDocument() == null) vypiska.generateXml();
                document.attachFile(vypiska.idFile + ".xml",
                    XmlUtil.getXmlByteArray(vypiska.getXmlDocument(), Encoding.GetEncoding(1251), false, " "),
                    SverkaConsts.DOCTYPE_SVERKA_VYPISKA, true);
                // The headers are added to the document node, and the node's owner document is
                // then passed to updateDocContentXML. Without that last call the headers would not
                // reach the stored content.
                System.Xml.XmlNode docNode = document.getDocumentXmlNode();
                vypiska.addXmlHeaders(document, docNode);
                document.updateDocContentXML(docNode.OwnerDocument);
            }
            if (Contragent != null)
                document.addDocHistoryItem("INFO", "CREATEDOC", "Приглашение к сверке для " + Contragent.Name + " " + Contragent.code);
            return id;
        }
    }
}
