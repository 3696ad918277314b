using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using MelveLin.engine;
using MelveLin.GUI;
using MelveLin.mns;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.GUI;
using Courier.NET.engine.ref_categories;

namespace Courier.NET.engine
{
    /// <summary>
    /// Движок Courier.NET: текущая организация и пользователь, хранилище файлов, справочники,
    /// менеджер плагинов и проверка лицензии.
    /// </summary>
    public class CourierEngine : GenericArmEngine
    {
        private static CourierEngine instance;
        private static bool corporateMode;
        private static string requiredAppVersion;

        protected CourierAbonent localOrg;
        protected CourierUser user;
        protected ICourierFilestore filestore;
        protected MNSFileParser mnsFileParser;
        protected CourierReference reference;
        protected CourierReferenceCategories referenceCategories;
        protected CourierSignRights signRights = new CourierSignRights();

        public CourierEngine()
        {
            instance = this;
        }

        /// <summary>
        /// Текущий (последний созданный) движок
        /// </summary>
        public static CourierEngine Instance
        {
            get { return instance; }
        }

        #region static
        /// <summary>
        /// Корпоративный (многопользовательский) режим
        /// </summary>
        public static bool CorporateMode
        {
            get { return corporateMode; }
            set { corporateMode = value; }
        }

        /// <summary>
        /// Первый запуск после обновления версии программы (показывается страница "что нового")
        /// </summary>
        public static bool firstRunNewVersion
        {
            get
            {
                if (instance == null) return false;
                string last = instance.getSetting("ProductInfo", "LastRunVersion", "");
                return !String.IsNullOrEmpty(last) && last != ProductVersion;
            }
        }

        /// <summary>
        /// Режим "одного окна": документы в налоговую направляются через одну инспекцию
        /// (настройка MailServer/OneWindowMode)
        /// </summary>
        public static bool isOneWindowModeBySettings()
        {
            return instance != null && instance.getBoolSetting("MailServer", "OneWindowMode", false);
        }

        public static bool isOneWindowMode()
        {
            return isOneWindowModeBySettings();
        }
        #endregion

        #region organisation & user
        public new CourierAbonent LocalOrganization
        {
            get { return localOrg; }
        }

        public void setLocalOrganization(CourierAbonent abn)
        {
            // учетная запись - в классе, который плагин задает для ее типа (например, респондент Росстата)
            if (PluginsManager != null)
                abn = PluginsManager.getTypedAbonent(abn);
            localOrg = abn;
            localOrganization = abn;
        }

        public CourierUser User
        {
            get { return user; }
        }

        /// <summary>
        /// Смена текущего пользователя без повторного входа в БД (например, при обмене по всем организациям)
        /// </summary>
        public void setUserWithoutRelogin(CourierUser newUser)
        {
            user = newUser;
        }

        /// <summary>
        /// Переход к другой организации (учетной записи) под логином logindata
        /// </summary>
        /// <returns>true, если пользователь с этим логином есть в выбранной организации</returns>
        public bool switchUserAccount(ref string logindata, int abnId)
        {
            if (abnId <= 0)
                return false;
            CourierAbonent abn = CourierAbonent.getById(abnId);
            if (abn == null)
                return false;
            CourierUser newUser = new CourierUser();
            string login = String.IsNullOrEmpty(logindata) ? (user == null ? "" : user.login) : logindata;
            if (!newUser.getByLogin(login, abnId))
                return false;
            logindata = login;
            setUserWithoutRelogin(newUser);
            setLocalOrganization(abn);
            if (getGUI() != null)
                getGUI().refreshAfterAccountSwitch();
            return true;
        }

        /// <summary>
        /// Собственные организации (учетные записи) базы
        /// </summary>
        public List<CourierAbonent> getLocalAbonents()
        {
            return CourierAbonent.getLocalAbonents();
        }

        /// <summary>
        /// Разрешен ли режим групп пользователей (разграничение доступа к документам)
        /// </summary>
        public bool isUserGroupModeAllowed()
        {
            return CorporateMode && dbAdapter != null && dbAdapter.isMultiUser;
        }
        #endregion

        #region GUI & plugins
        public new CourierGUI getGUI()
        {
            return gui as CourierGUI;
        }

        public CourierPluginsManager PluginsManager
        {
            get { return pluginsManager as CourierPluginsManager; }
        }

        /// <summary>
        /// Создает менеджер плагинов и загружает плагины (сборка программы и Plugins/CourierPlugin*.dll)
        /// </summary>
        public virtual void loadPlugins()
        {
            CourierPluginsManager manager = new CourierPluginsManager();
            manager.Engine = this;
            manager.Gui = gui;
            pluginsManager = manager;
            manager.loadPlugins();
        }
        #endregion

        #region references
        /// <summary>
        /// Справочники базы
        /// </summary>
        public CourierReference Reference
        {
            get
            {
                if (reference == null)
                    reference = new CourierReference();
                return reference;
            }
        }

        public CourierReferenceCategories ReferenceCategories
        {
            get
            {
                if (referenceCategories == null)
                    referenceCategories = new CourierReferenceCategories(this);
                return referenceCategories;
            }
        }

        /// <summary>
        /// Права подписи сертификатов
        /// </summary>
        public CourierSignRights SignRights
        {
            get { return signRights; }
        }
        #endregion

        #region files & folders
        public ICourierFilestore Filestore
        {
            get { return filestore; }
            set { filestore = value; }
        }

        public ICourierFilestore getFileStore()
        {
            return filestore;
        }

        public string XsdFolderPath
        {
            get { return Path.Combine(ProgramDirectory, "xsd"); }
        }

        public string XslTemplatesPath
        {
            get { return Path.Combine(ProgramDirectory, "templates"); }
        }

        public string CheckPFRExePath
        {
            get { return getSetting("CheckPFR", "ExePath", Path.Combine(ProgramDirectory, "CheckXML/CheckXML.exe")); }
        }

        public string CheckPOPDPath
        {
            get { return getSetting("CheckPFR", "POPDPath", Path.Combine(ProgramDirectory, "CheckPOPD/CheckPOPD.exe")); }
        }

        /// <summary>
        /// Папка данных пользователя программы
        /// </summary>
        public string getAppDataPath()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ProductName);
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Вариант файла для типа текущей организации: для "html/docsmain.htm" и организации типа "ПФР"
        /// ищется "html/docsmain_ПФР.htm", при отсутствии - исходный файл
        /// </summary>
        public string getAbnTypeRelatedFileName(string filename)
        {
            if (localOrg == null || String.IsNullOrEmpty(localOrg.type))
                return filename;
            string related = Path.Combine(Path.GetDirectoryName(filename),
                Path.GetFileNameWithoutExtension(filename) + "_" + localOrg.type + Path.GetExtension(filename));
            return File.Exists(related) ? related : filename;
        }

        /// <summary>
        /// Разборщик файлов ФНС (описания форматов в папке XDesc)
        /// </summary>
        public MNSFileParser getMNSFileParser()
        {
            if (mnsFileParser == null)
                mnsFileParser = new MNSFileParser(Path.Combine(ProgramDirectory, "XDesc"));
            return mnsFileParser;
        }
        #endregion

        public override string getUserSupportIdentifier()
        {
            return base.getUserSupportIdentifier() + (user == null ? "" : " " + user.login);
        }

        #region versions, licence, signatures
        /// <summary>
        /// Запоминает версию программы, которую требует сервер обмена, и предупреждает об обновлении
        /// </summary>
        public void setRequiredAppVersion(string version)
        {
            requiredAppVersion = version;
            RennefenLogger.warn("Требуется версия программы " + version + ", текущая " + ProductVersion);
            if (gui != null)
                gui.showWarningMessage("Для обмена требуется версия программы не ниже " + version +
                    " (установлена " + ProductVersion + "). Обновите программу.");
        }

        public static string RequiredAppVersion
        {
            get { return requiredAppVersion; }
        }

        /// <summary>
        /// Проверка лицензии на текущую организацию. Лицензия выдается изготовителем; без неё
        /// ограниченные функции недоступны.
        /// </summary>
        /// <returns>true только при наличии действующей лицензии</returns>
        public bool checkCurrentLicense()
        {
            string licFile = Path.Combine(ProgramDirectory, "license.key");
            if (!File.Exists(licFile))
            {
                RennefenLogger.warn("Лицензия не найдена (" + licFile + ")");
                return false;
            }
            // Проверка ключа выполняется службой лицензирования изготовителя, которой здесь нет:
            // ключ, который не удалось проверить, не принимается.
            RennefenLogger.warn("Лицензия " + licFile + " не может быть проверена");
            return false;
        }

        /// <summary>
        /// Проверка подписей выбранных документов (через их плагины подписи)
        /// </summary>
        public void checkCurrentDocSignatures()
        {
            if (gui == null || PluginsManager == null)
                return;
            foreach (IGenericArmDocument doc in gui.getSelectedDocs())
            {
                CourierDocument cdoc = doc as CourierDocument;
                if (cdoc == null)
                    continue;
                DefaultSignDocPlugin plugin = PluginsManager.getSignDocPlugin(cdoc) as DefaultSignDocPlugin;
                if (plugin == null)
                {
                    gui.showWarningMessage("Для документа " + cdoc.filename + " проверка подписей не предусмотрена");
                    continue;
                }
                plugin.checkAndShowDocSignatures();
            }
        }

        /// <summary>
        /// Проверка срока действия сертификата организации
        /// </summary>
        public bool checkCertificate(CourierCert cert, bool askToIgnore)
        {
            if (cert == null)
                throw new Exception("Сертификат не указан!");
            return checkCertificate(cert.getX509Certificate(), askToIgnore);
        }
        #endregion
    
        /// <summary>
        /// Открыть файл документа во внешней программе
        /// </summary>
        public static void viewInShell(CourierDocument document)
        {
            viewInShell(document.filename, document.getDocContent());
        }
}
}
