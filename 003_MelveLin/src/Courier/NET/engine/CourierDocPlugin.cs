using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Windows.Forms;
using System.Xml;
using MelveLin.engine;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.VisualComponents;

namespace Courier.NET.engine
{
    /// <summary>
    /// Корень документных плагинов: тип, код и версия обслуживаемого документа (задаются в init()),
    /// движок, текущий документ и общий для всех плагинов выбор получателей.
    /// </summary>
    public abstract class CourierDocPlugin : IGenericDocPlugin
    {
        protected CourierEngine engine;
        protected CourierDocument document;

        protected string docType = "";
        protected string code = "";
        protected string version = "";

        /// <summary>
        /// Тип абонентов-получателей (НО, ПФР, ФСС, Росстат...); пусто - любой
        /// </summary>
        protected string AvailableRecipientType = "";

        /// <summary>
        /// Дополнительное SQL-условие отбора получателей (таблица ABONENTS)
        /// </summary>
        protected string targetAbonentFilterExtraCondition = "";

        /// <summary>
        /// Допустимые флаги полномочий подписи
        /// </summary>
        protected int permittedSignFlags = 0;

        protected CourierDocPlugin()
        {
            engine = CourierEngine.Instance;
            init();
        }

        /// <summary>
        /// Задает docType, code, version и прочие параметры плагина
        /// </summary>
        protected virtual void init()
        {
        }

        #region IGenericDocPlugin
        public string getPluginDocType()
        {
            return docType;
        }

        public string getPluginCode()
        {
            return code;
        }

        public string getPluginVersion()
        {
            return version;
        }

        /// <summary>
        /// Дополнительные типы документов, которые обслуживает плагин
        /// </summary>
        public virtual List<string> getPluginAliasTypes()
        {
            return null;
        }

        public void setPluginDocTypeToAlias(string alias)
        {
            docType = alias;
        }

        public void setEngine(GenericArmEngine engine)
        {
            this.engine = engine as CourierEngine;
        }

        public GenericArmEngine getEngine()
        {
            return engine;
        }

        public virtual void setDocument(IGenericArmDocument document)
        {
            this.document = document as CourierDocument;
        }

        public IGenericArmDocument getDocument()
        {
            return document;
        }

        public Dictionary<string, object> multiDocContext { get; set; }

        public bool multiDocAbort { get; set; }
        #endregion

        #region multi-document actions
        /// <summary>
        /// Выполняется ли действие над несколькими документами сразу
        /// </summary>
        protected bool isMultiDocAction()
        {
            return multiDocContext != null && multiDocContext.ContainsKey(GenericArmAction.MULTI_DOC_ID_LIST);
        }

        /// <summary>
        /// Последний ли документ в пакете многодокументного действия (или действие однодокументное)
        /// </summary>
        protected bool isLastInMultiDocBatch()
        {
            if (!isMultiDocAction() || document == null)
                return true;
            List<int> ids = multiDocContext[GenericArmAction.MULTI_DOC_ID_LIST] as List<int>;
            return ids == null || ids.Count == 0 || ids[ids.Count - 1] == document.Id;
        }
        #endregion

        #region recipients
        /// <summary>
        /// Может ли организация работать с документом этого типа
        /// </summary>
        public virtual bool isAvailableForAbonent(CourierAbonent abn)
        {
            return true;
        }

        /// <summary>
        /// Возможные получатели: незаблокированные абоненты типа AvailableRecipientType
        /// с учетом targetAbonentFilterExtraCondition
        /// </summary>
        public virtual List<CourierAbonent> getAvailableRecipients()
        {
            string cond = "ABN_DELETED=0 AND ABN_BLOCKED=0";
            if (!String.IsNullOrEmpty(AvailableRecipientType))
                cond += " AND ABN_TYPE='" + AvailableRecipientType.Replace("'", "''") + "'";
            if (!String.IsNullOrEmpty(targetAbonentFilterExtraCondition))
                cond += " AND (" + targetAbonentFilterExtraCondition + ")";
            return CourierAbonent.getAbonents(cond);
        }

        /// <summary>
        /// Заполняет список выбора получателя
        /// </summary>
        /// <returns>получатели в порядке элементов списка</returns>
        protected virtual List<CourierAbonent> fillRecipientsList(ComboBox box)
        {
            List<CourierAbonent> rcpts = getAvailableRecipients() ?? new List<CourierAbonent>();
            if (box != null)
            {
                box.Items.Clear();
                foreach (CourierAbonent abn in rcpts)
                    box.Items.Add(abn.code + " " + abn.Name);
                if (box.Items.Count > 0)
                    box.SelectedIndex = 0;
            }
            return rcpts;
        }

        /// <summary>
        /// Группа пользователей для первичного документа (в групповом режиме)
        /// </summary>
        protected CourierUserGroup selectGroupForPrimaryDocument(bool askUser, bool autoSelect = false)
        {
            return document == null ? null : document.selectGroupForPrimaryDocument(askUser, autoSelect);
        }

        protected virtual bool isDocGroupAutoSelectable()
        {
            return false;
        }
        #endregion

        /// <summary>
        /// XML документа для передачи (по данным формы)
        /// </summary>
        public virtual XmlDocument generateXMLForTransport(CourierDocumentBaseForm form)
        {
            XmlDocument xml = document.generateXmlHeaders();
            XmlNode docNode = document.getDocumentXmlNode(xml);
            form.saveToXML(docNode);
            return xml;
        }

        protected DbConnection getDBConnection()
        {
            return engine.getDBConnection();
        }
    }
}
