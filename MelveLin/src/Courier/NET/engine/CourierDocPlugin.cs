using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using MelveLin.engine;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.GUI;
using Courier.NET.VisualComponents;

namespace Courier.NET.engine
{
    /// <summary>
    /// Корень документных плагинов: тип, код и версия обслуживаемого документа (задаются в init()),
    /// движок, текущий документ и общий для всех плагинов выбор получателей.
    /// </summary>
    public abstract class CourierDocPlugin : IGenericDocPlugin
    {
        /// <summary>
        /// Префикс всех типов документов Росстата
        /// </summary>
        public static string RS_TYPE_PREFIX = "РОССТАТ";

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
        /// Возможные получатели: неудаленные и незаблокированные чужие абоненты типа AvailableRecipientType
        /// с учетом targetAbonentFilterExtraCondition
        /// </summary>
        public virtual List<CourierAbonent> getAvailableRecipients()
        {
            string cond = "ABN_DELETED=@param1 AND ABN_BLOCKED=@param1 AND ABN_LOCAL=@param1";
            if (!String.IsNullOrEmpty(targetAbonentFilterExtraCondition))
                cond += " AND (" + targetAbonentFilterExtraCondition + ")";
            if (String.IsNullOrEmpty(AvailableRecipientType))
                return AGenericDBRecord.getAll<CourierAbonent>(cond, "ABN_NAME", false);
            return AGenericDBRecord.getAll<CourierAbonent>(cond + " AND ABN_TYPE=@param2", "ABN_NAME", false, AvailableRecipientType);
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

        #region certificates
        protected CourierCert chooseCertificate(string title)
        {
            bool hasError;
            return chooseCertificate(title, null, false, out hasError);
        }

        protected CourierCert chooseCertificate(string title, Func<StringBuilder, CourierCert, X509Certificate2, bool> condition, out bool hasError)
        {
            return chooseCertificate(title, condition, false, out hasError);
        }

        /// <summary>
        /// Выбор сертификата текущего пользователя: отбрасываются отозванные, просроченные и не прошедшие
        /// condition (которое дописывает в StringBuilder причину отказа)
        /// </summary>
        /// <param name="askIfSingle">спрашивать, даже если подходит только один сертификат</param>
        /// <param name="hasError">true, если подходящих сертификатов нет</param>
        /// <returns>выбранный сертификат; null - нет подходящих или пользователь отказался</returns>
        protected virtual CourierCert chooseCertificate(string title, Func<StringBuilder, CourierCert, X509Certificate2, bool> condition, bool askIfSingle, out bool hasError)
        {
            hasError = false;
            StringBuilder reasons = new StringBuilder();
            List<CourierCert> suitable = new List<CourierCert>();
            List<CourierCert> certs = engine.User == null ? null : engine.User.getCertificates();
            foreach (CourierCert cert in certs ?? new List<CourierCert>())
            {
                if (cert.IsRevoked || (cert.EndDate.HasValue && cert.EndDate.Value < DateTime.Now))
                {
                    reasons.AppendLine(cert.OwnerFIO + ": сертификат отозван или просрочен");
                    continue;
                }
                X509Certificate2 x509 = null;
                try
                {
                    x509 = cert.getX509Certificate();
                }
                catch (Exception ex)
                {
                    RennefenLogger.warn("Не удалось прочитать сертификат " + cert.Thumbprint + ": " + ex.Message);
                }
                if (condition != null && !condition(reasons, cert, x509))
                    continue;
                suitable.Add(cert);
            }
            if (suitable.Count == 0)
            {
                hasError = true;
                engine.getGUI().showWarningMessage("Нет подходящего сертификата пользователя " +
                    (engine.User == null ? "" : engine.User.name) + "\r\n" + reasons.ToString());
                return null;
            }
            if (suitable.Count == 1 && !askIfSingle)
                return suitable[0];
            using (SelectListItemForm form = new SelectListItemForm())
            {
                form.Text = title;
                form.fillColumns("Владелец", "Организация", "Действителен по", "Отпечаток");
                foreach (CourierCert cert in suitable)
                {
                    ListViewItem item = new ListViewItem(cert.OwnerFIO);
                    item.SubItems.Add(cert.OwnerCompany);
                    item.SubItems.Add(cert.EndDate.HasValue ? cert.EndDate.Value.ToString("dd.MM.yyyy") : "");
                    item.SubItems.Add(cert.Thumbprint);
                    item.Tag = cert;
                    form.list.Items.Add(item);
                }
                return form.selectItem() as CourierCert;
            }
        }

        /// <summary>
        /// Условие выбора сертификата: он еще не подписывал документ (нет среди signatures)
        /// и имеет допустимые полномочия подписи (permittedSignFlags)
        /// </summary>
        protected bool chooseCertHandlerCondition(List<CourierSignature> signatures, StringBuilder reasons, CourierCert cert)
        {
            foreach (CourierSignature s in signatures)
            {
                if (String.Equals(s.CertThumbprint, cert.Thumbprint, StringComparison.OrdinalIgnoreCase))
                {
                    reasons.AppendLine(cert.OwnerFIO + ": документ уже подписан этим сертификатом");
                    return false;
                }
            }
            if (permittedSignFlags != 0 && (cert.SignRights & permittedSignFlags) == 0)
            {
                reasons.AppendLine(cert.OwnerFIO + ": нет полномочий подписи документов этого типа");
                return false;
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Действует ли формат 534 для документов вида kind ("LETTER", "ZIV"...): с даты
        /// настройки Format534/kind (дд.мм.гггг), без настройки - действует
        /// </summary>
        public static bool isFormat534Now(string kind)
        {
            CourierEngine e = CourierEngine.Instance;
            return e == null || DateTime.Now >= e.getDateSetting("Format534", kind, DateTime.MinValue);
        }

        /// <summary>
        /// Заполняет содержимое узла документа из документа-образца
        /// </summary>
        protected void copyDocNodeFromClone(CourierDocument clone, XmlNode docNode)
        {
            XmlDocument cloneXml = new XmlDocument();
            cloneXml.LoadXml(clone.getDocContentXML());
            XmlNode cloneNode = clone.getDocumentXmlNode(cloneXml);
            if (cloneNode == null)
                return;
            foreach (XmlNode child in cloneNode.ChildNodes)
                docNode.AppendChild(docNode.OwnerDocument.ImportNode(child, true));
        }

        /// <summary>
        /// Режим "одного окна" (CourierEngine.isOneWindowMode)
        /// </summary>
        public virtual bool isOneWindowMode()
        {
            return CourierEngine.isOneWindowMode();
        }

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
