using Courier.NET.DB;
using Courier.NET.GUI;
using CourierPluginNalogPFR.standard_plugins.fss.GOST;
using System.IO;
using System.Xml;
using MelveLin.util;
using Courier.NET.engine;
using Courier.NET.VisualComponents;
using System.Windows.Forms;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;
using CourierPluginNalogPFR.standard_plugins.pfr;
using MelveLin.GUI;
using System.Text;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Subscription.insurerMO
{
    [CourierDocPlugin]
    public class FSSEDOCreateUnsubInsMODocPlugin : FSSEDOCreateDocPluginBase
    {
        protected override void init()
        {
            base.init();
            
            code = "ОтписСтрМО";
        }

        public override int? createDoc(string doctype, string code, string version, CourierDocument docToClone)
        {

            // The first init only feeds the default header generation; the recipient and state are
            // replaced before insert.
            setExtraParams();

            CourierAbonent localOrg = engine.LocalOrganization;

            document = new CourierDocument(engine.getDBConnection(), engine);

            //Здесь нам надо центр пфр, так как мы пользуемся штатной генерацией хедеров в процессе создания документа, 
            //(без этого в списке документов либо пусто, либо не то,что ожидалось)
            //Так как получатель далее будет переопределен, значение тут - условность.
            document.init(doctype, code, version, TextUtils.getGUIDNoDashes() + ".xml", docDescription, engine.LocalOrganization.Id, getRecipientId(form), "CHECKED");

            base.selectGroupForPrimaryDocument(false, false);

            //загрузим пустой заголовок документа для последующего генерирования внутреннего содержимого
            XmlDocument mainHeaderDoc = document.generateXmlHeaders();
            XmlNode mainNode = document.getDocumentXmlNode(mainHeaderDoc);
            XmlUtil.setAttrValue(mainNode, "Источник", "CREATED");

            document.GUID = TextUtils.getGUIDNoDashes();

            //Если метод переопределен, то отрабатывается код наследника!!!
            //ТУТ!!!
            document.receiverAbnId = getRecipientId(null);

            //перенесли так как этот метод содержит некоторые магические строки, 
            //определенные в плагинах наследниках. 
            //Документ, вообще-то, еще не вставлен.
            beforeDocumentInserted(form);
                        
            // Subject and MessageType both use "8" for unsubscribe; the two must change together.
            document.description = FSSEDOReference.getSubjectFSS("8");

            document.state = (document.getDocPlugin() as DefaultDocumentPlugin).getCheckedDocState();
            // Second init sets the sender's mail server as the receiver and a DRAFT status; the
            // state is set to CHECKED only after the file is written.
            document.init(doctype, code, version, "tmp", document.description, localOrg.Id, localOrg.getMailServer().Id, "DRAFT");
            // generateFileName also replaces document.GUID, so the GUID set just above does not
            // survive.
            document.filename = generateFileName(document);
            mainHeaderDoc = document.generateXmlHeaders(mainNode);

            // привязка к доверенности
            string doverGuid = FSSEDODoverUtil.selectDoverGuid(Courier.NET.engine.CourierEngine.Instance.LocalOrganization, "Выберите доверенность:");

            //добавления в заголовочную часть документа
            XmlNode bodyHeader = document.getDocumentXmlNode(mainHeaderDoc);

            // привязка к доверенности
            if (!string.IsNullOrEmpty(doverGuid))
            {
                document.addXmlDocHeader(bodyHeader, "DoverGUID", doverGuid, true);
            }

            document.addXmlDocHeader(bodyHeader, "InteractionType", "2", true);
            document.addXmlDocHeader(bodyHeader, "MessageType", "8", true);

            // Headers must be complete before insert, and the id from insert is needed for the
            // file store write.
            document.insert();

            //перезапишем xmlkey c обновлением данных в БД (несуществующие вроде версия, код)
            document.updateDocContentXML(mainHeaderDoc);

            byte[] bodyContent = generateDocXmlContent();


            engine.getFileStore().writeFile(document.Id, document.filename, bodyContent);

            //сохранение файла содержимого документа во временной папке для того, чтобы понимать какие файлы в данный момент
            //открыты пользователем. В связи с тем, что обмен синхронизирован, то пользователь может их безнаказанно
            //удалить и никто даже файл не будет отправлять.
            File.WriteAllBytes(Courier.NET.engine.CourierEngine.TempPath + "/" + document.filename, bodyContent);

            document.addDocHistoryItem("INFO", "CREATEDOC", "Документ создан");

            // история для отметки о доверенности
            FSSEDODoverUtil.addDocHistoryItemAboutDover(document, doverGuid);

            document.updateDocState("CHECKED");

            return document.Id;
        }

        /// <summary>
        /// Данный документ используется только в сценариях с ручной обработкой. Так как обнаружены некоторые проблемы с интеграцией в ФСС.
        /// </summary>
        private byte[] generateDocXmlContent()
        {
            XmlDocument doc = new XmlDocument();
            // Body uses the eln event namespace rather than the SEDO one, with regNum taken from
            // the local organisation code.
            XmlElement root = XmlUtil.AppendNodeWithNamespace(doc, "unsubscribeInsRequest", "http://www.fss.ru/integration/types/eln/event/v01", null);
            XmlUtil.AppendNode(root, "event", "CHANGE_STATE_MO");
            XmlUtil.AppendNode(root, "regNum", CourierEngine.Instance.LocalOrganization.code);
          
            // The XML declaration is added by hand because OuterXml of a document without a
            // declaration leaves it out.
            return Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\" ?>\r\n" + doc.OuterXml);
        }

        protected override string generateFileName(CourierDocument document)
        {
            document.GUID = TextUtils.getGUIDNoDashes();
            return "unsubscribeInsRequest_" + document.GUID + ".xml";
        }
    }
}
