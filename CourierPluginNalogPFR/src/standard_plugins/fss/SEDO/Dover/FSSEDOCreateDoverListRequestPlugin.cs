/*
 * Builds an outgoing ФССЭДО document with code ЗапросМЧД whose content is a
 * powerOfAttorneyListRequest XML naming the local organization as owner. createDoc initialises the
 * document twice and adds the headers InteractionType 2 and MessageType 202. It then inserts the
 * row and stores the transport XML in the engine file store, with a copy under the engine temp
 * path. generateTransportXml picks a legalOrganization or legalPerson owner from the CardId
 * length. The plugin is offered only to КлиентФСС abonents and always addresses the local mail
 * server.
 */
using System;
using System.Linq;
using System.Text;
using Courier.NET.engine;
using Courier.NET.VisualComponents;
using Courier.NET.DB;
using System.Xml;
using MelveLin.util;
using MelveLin.engine;
using System.IO;

using MelveLin;
using CourierPluginNalogPFR;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Dover
{
    [Courier.NET.engine.CourierDocPlugin]
    public class FSSEDOCreateDoverListRequestPlugin : DefaultCreateDocPlugin
    {
        protected override void init()
        {
            base.init();
            docType = "ФССЭДО";
            code = "ЗапросМЧД";
        }

        public override int? createDoc(string doctype, string code, string version, CourierDocument docToClone)
        {
            setExtraParams();
            CourierAbonent creator = engine.LocalOrganization;

            document = new CourierDocument(engine.getDBConnection(), engine);
            document.init(doctype, code, version, TextUtils.getGUIDNoDashes() + ".xml", docDescription, engine.LocalOrganization.Id, CourierEngine.Instance.LocalOrganization.getMailServer().Id, "CHECKED");
            base.selectGroupForPrimaryDocument(false, false);

            XmlDocument headerDoc = document.generateXmlHeaders();
            XmlNode docNode = document.getDocumentXmlNode(headerDoc);
            XmlUtil.setAttrValue(docNode, "Источник", "CREATED");

            // This GUID is replaced again inside generateFileName, so the GUID that stays on the
            // document is the one embedded in the file name.
            document.GUID = TextUtils.getGUIDNoDashes();
            document.receiverAbnId = getRecipientId(null);
            document.description = FSSEDOReference.getSubjectFSS("202");
            document.state = (document.getDocPlugin() as DefaultDocumentPlugin).getCheckedDocState();
            // The second init passes tmp as the file name, DRAFT as the state argument and the new
            // description; the real file name is assigned on the next line.
            document.init(doctype, code, version, "tmp", document.description, creator.Id, creator.getMailServer().Id, "DRAFT");
            document.filename = generateFileName(document);

            // Headers are rebuilt from the earlier node that carries Источник. InteractionType 2
            // and MessageType 202 are added before the row is inserted and the header XML is saved
            // as content.
            headerDoc = document.generateXmlHeaders(docNode);
            document.addXmlDocHeader(document.getDocumentXmlNode(headerDoc), "InteractionType", "2", true);
            document.addXmlDocHeader(document.getDocumentXmlNode(headerDoc), "MessageType", "202", true);
            document.insert();
            document.updateDocContentXML(headerDoc);

            // The store entry is keyed by document.Id, which is used only after insert, and the
            // temp-path copy gets the same file name.
            byte[] transportXml = generateTransportXml();
            engine.getFileStore().writeFile(document.Id, document.filename, transportXml);
            File.WriteAllBytes(MelveLin.engine.GenericArmEngine.TempPath + "/" + document.filename, transportXml);

            document.addDocHistoryItem("INFO", "CREATEDOC", "Документ создан");

            document.updateDocState("CHECKED");
            
            return document.Id;
        }

        private byte[] generateTransportXml()
        {
            var local = CourierEngine.Instance.LocalOrganization;
            XmlDocument xmlDoc = new XmlDocument();
            var rootNode = XmlUtil.AppendNodeWithNamespace(xmlDoc, "powerOfAttorneyListRequest", "urn:ru:fss:integration:types:mchd:v01", null);
            // A CardId of exactly 10 characters selects the legalOrganization branch; any other
            // length, for example 12, selects legalPerson.
            bool isOrg = local.CardId.Length == 10;
           // <xs:element name="owner" type="LegalEntity" />
            var nodeOwner = XmlUtil.AppendNode(rootNode, "owner");
            if (isOrg)
            {
                //<xs:element ref="LegalOrganization" />
                var nodeOrg = XmlUtil.AppendNode(nodeOwner, "legalOrganization");
                //<xs:element name="fullName" type="NonEmptyString">
                XmlUtil.AppendNode(nodeOrg, "fullName", local.Name);
                XmlUtil.AppendNode(nodeOrg, "jurAddress", local.getExtProperty("ЮрАдрес"));
                XmlUtil.AppendNode(nodeOrg, "inn", local.CardId);
                XmlUtil.AppendNode(nodeOrg, "kpp", local.getExtProperty("КПП"));
                XmlUtil.AppendNode(nodeOrg, "ogrn", local.getExtProperty("ОГРН"));
            }
            else
            {
                //<xs:element ref="LegalPerson" />
                var nodeOrg = XmlUtil.AppendNode(nodeOwner, "legalPerson");
                // Splits on spaces into at most three parts and drops empty parts, so the third
                // part keeps the rest. For example "A B C D" gives lastName A, firstName B and
                // middleName "C D". A single word throws.
                var fio = local.getExtProperty("ФИОРук").Split(" ".ToArray(), 3, StringSplitOptions.RemoveEmptyEntries);
                if (fio.Length < 2)
                    throw new Exception("В настройках организации, заполните ФИО и Дату рождения руководителя!");
                XmlUtil.AppendNode(nodeOrg, "firstName", fio[1]);
                XmlUtil.AppendNode(nodeOrg, "lastName", fio[0]);
                if (fio.Length > 2)
                    XmlUtil.AppendNode(nodeOrg, "middleName", fio[2]);
                var bd = local.getExtProperty("ДатаРождРук");
                // Strings shorter than 10 characters throw. Otherwise characters 0-1, 3-4 and 6-9
                // are read as day, month and year, so 05.03.1980 becomes 1980-03-05.
                if (bd.Length < 10)
                    throw new Exception("В настройках организации, заполните ФИО и Дату рождения руководителя!");
                XmlUtil.AppendNode(nodeOrg, "birthDate", bd.Substring(6, 4) + "-" + bd.Substring(3, 2) + "-" + bd.Substring(0, 2));
                XmlUtil.AppendNode(nodeOrg, "snils", local.getExtProperty("СНИЛС").Replace("-","").Replace(" ",""));
                XmlUtil.AppendNode(nodeOrg, "inn", local.CardId);
                XmlUtil.AppendNode(nodeOrg, "ogrnip", local.getExtProperty("ОГРН"));
            }
            // The declaration is prepended by hand because OuterXml of this XmlDocument has none;
            // Encoding.UTF8.GetBytes adds no byte order mark.
            return Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\" ?>\r\n" + xmlDoc.OuterXml);
        }
        
        /// <summary>
        /// Формирование имени файла транспортного пакета с входящим досье
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        private string generateFileName(CourierDocument document)
        {
            document.GUID = TextUtils.getGUIDNoDashes();
            return "powerOfAttorneyListRequest_" + document.GUID + ".xml";
        }

        protected override int getRecipientId(CourierDocumentBaseForm form)
        {
            // The form argument is ignored, and the recipient is always the local organization's
            // mail server.
            return CourierEngine.Instance.LocalOrganization.getMailServer().Id;
        }

        public override bool isAvailableForAbonent(CourierAbonent abn)
        {
            return abn.type.Equals("КлиентФСС");
        }
        
    }
}
