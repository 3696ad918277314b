using Courier.NET.DB;
using CourierPluginNalogPFR.standard_plugins.fss.GOST;
using System.Data;
using System.IO;
using System.Xml;
using MelveLin.util;
using Courier.NET.engine;
using Courier.NET.VisualComponents;
using Courier.NET.GUI;
using System.Windows.Forms;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;
using CourierPluginNalogPFR.standard_plugins.pfr;
using MelveLin.GUI;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Subscription.insurerMO
{
    [CourierDocPlugin]
    public class FSSEDOCreateSubInsMODocPlugin : FSSEDOCreateDocPluginBase
    {
        protected override void init()
        {
            base.init();
            
            code = "ПодпСтрМО";
        }

        public override int? createDoc(string doctype, string code, string version, CourierDocument docToClone)
        {
            // Declining the warning returns null and creates nothing.
            if (!CourierGUI.Instance.showWarningDlg("Внимание! Перед подпиской на оповещения необходимо заключение соглашения об информационном взаимодействии между страхователем и региональным отделением Фонда.\r\n(СФР заключает такие соглашения с организациями с численностью сотрудников не менее 2000)"))
                return null;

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
                        
            // Subject and MessageType both use "7" for subscribe; keep them the same.
            document.description = FSSEDOReference.getSubjectFSS("7");

            document.state = (document.getDocPlugin() as DefaultDocumentPlugin).getCheckedDocState();
            // Receiver becomes the local organisation's mail server, and the state is DRAFT until
            // updateDocState runs at the end.
            document.init(doctype, code, version, "tmp", document.description, localOrg.Id, localOrg.getMailServer().Id, "DRAFT");
            // Replaces document.GUID again, so the file name GUID is the one kept.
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
            document.addXmlDocHeader(bodyHeader, "MessageType", "7", true);

            // Insert comes after all headers and before the file store write, which needs
            // document.Id.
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
            XmlElement root = XmlUtil.AppendNodeWithNamespace(doc, "subscribeInsRequest", "http://www.fss.ru/integration/types/eln/event/v01", null);
            XmlUtil.AppendNode(root, "event", "CHANGE_STATE_MO");
            XmlUtil.AppendNode(root, "regNum", CourierEngine.Instance.LocalOrganization.code);

            // The declaration is prepended by hand and claims UTF-8, matching the encoding of the
            // bytes.
            return System.Text.Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\" ?>\r\n" + doc.OuterXml);
        }

        protected override string generateFileName(CourierDocument document)
        {
            document.GUID = TextUtils.getGUIDNoDashes();
            return "subscribeInsRequest_" + document.GUID + ".xml";
        }
    }
}
