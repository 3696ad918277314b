using System;
using System.Text;
using System.Xml;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Dover
{
    /// <summary>
    /// Отзыв машиночитаемой доверенности (МЧДОтзыв), зарегистрированной в СФР: документ создается по
    /// исходному документу МЧД (originalDocument), с отзывом всей цепочки передоверия или без
    /// </summary>
    public class FSSEDOCreateRevokeDoverDocPlugin : DefaultCreateDocPlugin
    {
        public const string REVOKE_MESSAGE_TYPE = FSSEDOConsts.MSG_TYPE_DOVER_REVOKE;

        /// <summary>
        /// Отзывать и доверенности, выданные в порядке передоверия
        /// </summary>
        public bool IsRevokedWithChain { get; set; }

        protected override void init()
        {
            base.init();
            docType = "ФССЭДО";
            code = "МЧДОтзыв";
        }

        public override int? createDoc(string doctype, string code, string version, CourierDocument docToClone)
        {
            if (originalDocument == null)
                throw new Exception("Не указана отзываемая доверенность!");
            string uuid = originalDocument.getHeader("DoverGUID");
            if (string.IsNullOrEmpty(uuid))
                uuid = originalDocument.getHeader("Uuid");
            if (!engine.getGUI().showConfirmDlgYesNo("Отозвать доверенность " + uuid + (IsRevokedWithChain ? " вместе с цепочкой передоверия" : "") + "?"))
                return null;

            string ns = FSSEDOSOAPBase.XML_NS_FSS_INTEGR_SEDO_V01_NS;
            XmlDocument msg = new XmlDocument();
            msg.AppendChild(msg.CreateXmlDeclaration("1.0", "UTF-8", null));
            XmlElement root = (XmlElement)msg.AppendChild(msg.CreateElement("revokePowerOfAttorneyRequest", ns));
            root.AppendChild(msg.CreateElement("uuid", ns)).InnerText = uuid;
            root.AppendChild(msg.CreateElement("revokeWithChain", ns)).InnerText = IsRevokedWithChain ? "true" : "false";
            root.AppendChild(msg.CreateElement("revokeDate", ns)).InnerText = DateTime.Today.ToString("yyyy-MM-dd");
            byte[] content = XmlUtil.getXmlByteArray(msg, new UTF8Encoding(false), true, " ");

            CourierAbonent local = engine.LocalOrganization;
            document = new CourierDocument(engine.getDBConnection(), engine);
            document.init(docType, this.code, "", "revokePowerOfAttorney_" + TextUtils.getGUIDNoDashes() + ".xml",
                "Отзыв доверенности " + uuid + (IsRevokedWithChain ? " (с цепочкой передоверия)" : ""), local.Id, local.getMailServer().Id, "DRAFT");
            document.relatedDocId = document.relatedOriginalDocId = originalDocument.Id;
            XmlDocument headers = document.generateXmlHeaders();
            XmlNode docNode = document.getDocumentXmlNode(headers);
            document.addXmlDocHeader(docNode, "InteractionType", "2", true);
            document.addXmlDocHeader(docNode, "MessageType", REVOKE_MESSAGE_TYPE, true);
            document.addXmlDocHeader(docNode, "DoverGUID", uuid, true);
            document.addXmlDocHeader(docNode, "Источник", "CREATED", true);
            document.insert();
            document.updateDocContentXML(headers);
            engine.getFileStore().writeFile(document.Id, document.filename, content);
            document.addDocHistoryItem("INFO", "CREATEDOC", "Документ создан");
            originalDocument.addDocHistoryItem("INFO", "CREATEDOC", "Создан отзыв доверенности", document.Id);
            document.updateDocState("CHECKED");
            return document.Id;
        }
    }
}
