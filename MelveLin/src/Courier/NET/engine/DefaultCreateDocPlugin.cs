using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using MelveLin.engine;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.GUI;
using Courier.NET.VisualComponents;

namespace Courier.NET.engine
{
    /// <summary>
    /// Плагин создания документа: форма документа его типа, запись документа в БД (черновик),
    /// XML-содержимое и файл документа в хранилище.
    /// </summary>
    public class DefaultCreateDocPlugin : CourierDocPlugin, ICreateDocPlugin
    {
        /// <summary>
        /// Форма редактирования создаваемого документа
        /// </summary>
        protected CourierDocumentBaseForm form;
        /// <summary>
        /// Исходный документ (при создании по образцу или ответе); задается и вызывающим до createDoc
        /// </summary>
        public CourierDocument originalDocument;
        /// <summary>
        /// Дополнительные данные создания, переданные действием (StandardCreateDocAction)
        /// </summary>
        public Dictionary<string, object> extraData;
        /// <summary>
        /// Описание создаваемого документа
        /// </summary>
        protected string docDescription = "";
        /// <summary>
        /// Проверять, что почтовый домен получателя совпадает с доменом организации
        /// </summary>
        protected bool checkRecipientEmailDomain = false;

        /// <summary>
        /// Отбирать ли получателей по почтовому домену организации (настройка MailServer/CheckRcptByDomain)
        /// </summary>
        public static bool isCheckRcptByDomainNeeded()
        {
            return CourierEngine.Instance != null && CourierEngine.Instance.getBoolSetting("MailServer", "CheckRcptByDomain", false);
        }

        public int? createDoc()
        {
            return createDoc(docType, code, version, null);
        }

        public int? createDoc(string doctype, string code, string version)
        {
            return createDoc(doctype, code, version, null);
        }

        /// <summary>
        /// Создание документа через форму его типа
        /// </summary>
        public virtual int? createDoc(string doctype, string code, string version, CourierDocument docToClone)
        {
            if (docToClone != null)
                originalDocument = docToClone;
            setExtraParams();
            form = loadDocEditForm(doctype, code, version);
            if (form == null)
                throw new Exception("Не найдена форма для документа " + doctype + " " + code + " " + version);
            using (form)
            {
                form.init(engine);
                document = new CourierDocument(engine.getDBConnection(), engine);
                document.init(doctype, code, version, TextUtils.getGUIDNoDashes() + ".xml", docDescription,
                    engine.LocalOrganization.Id, getRecipientId(form), "DRAFT");
                XmlDocument xml = document.generateXmlHeaders();
                XmlNode docNode = document.getDocumentXmlNode(xml);
                if (docToClone != null)
                    copyDocNodeFromClone(docToClone, docNode);
                form.Document = document;
                beforeDocumentEdit(form);
                if (!form.edit(docNode))
                    return null;
                document.receiverAbnId = getRecipientId(form);
                if (!String.IsNullOrEmpty(form.Description))
                    document.description = form.Description;
                beforeDocumentInserted(form);
                document.insert();
                XmlDocument transport = generateXMLForTransport(form);
                engine.getFileStore().writeFile(document.Id, document.filename,
                    XmlUtil.getXmlByteArray(transport, Encoding.GetEncoding(1251), false, " "));
                document.insertDocContentXML(xml);
                document.addDocHistoryItem("INFO", "CREATEDOC", "Документ создан");
                afterDocumentInserted(form);
                return document.Id;
            }
        }

        /// <summary>
        /// Форма документа, зарегистрированная для типа/кода/версии ([CourierDocForm])
        /// </summary>
        protected CourierDocumentBaseForm loadDocEditForm(string doctype, string code, string version)
        {
            CourierDocumentBaseForm f = engine.PluginsManager.getDocFormPlugin(doctype, code, version);
            if (f is CourierExtDocForm)
                (f as CourierExtDocForm).docPlugin = this;
            return f;
        }

        /// <summary>
        /// Получатель документа: первый доступный получатель
        /// </summary>
        protected virtual int getRecipientId(CourierDocumentBaseForm form)
        {
            List<CourierAbonent> rcpts = getAvailableRecipients();
            if (rcpts == null || rcpts.Count == 0)
                throw new Exception("Не найдено абонентов-получателей для документов этого типа!");
            return rcpts[0].Id;
        }

        /// <summary>
        /// Дополнительные параметры плагина перед созданием (переопределяется)
        /// </summary>
        protected virtual void setExtraParams()
        {
        }

        protected virtual void beforeDocumentEdit(CourierDocumentBaseForm form)
        {
        }

        protected virtual void beforeDocumentInserted(CourierDocumentBaseForm form)
        {
        }

        protected virtual void afterDocumentInserted(CourierDocumentBaseForm form)
        {
        }

        /// <summary>
        /// Атрибут идентификатора обмена в XML документа
        /// </summary>
        protected void addExchangeIdAttribute(CourierDocument doc, XmlDocument xml) { addExchangeIdAttribute(doc.getDocumentXmlNode(xml), doc.GUID); }

        protected void addExchangeIdAttribute(XmlNode node, string exchangeId)
        {
            XmlUtil.setAttrValue(node, "ИдОбмена", exchangeId);
        }
    }
}
