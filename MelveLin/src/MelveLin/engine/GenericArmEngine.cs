using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Xml;
using MelveLin.DB;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.DB;

namespace MelveLin.engine
{
    /// <summary>
    /// Движок АРМа: настройки, соединение с БД, плагины, действия и папки.
    /// Настройки читаются из XML-файла вида &lt;Settings&gt;&lt;Раздел Ключ="значение"/&gt;&lt;/Settings&gt;.
    /// </summary>
    public class GenericArmEngine : IGenericDBEngine
    {
        public const string SETTINGS_FILE_NAME = "settings.xml";

        protected static GenericArmEngine genericInstance;

        protected XmlDocument settings = new XmlDocument();
        protected ICourierDBAdapter adapter;
        protected GenericArmGUI gui;
        protected GenericPluginsManager pluginsManager;
        protected bool isSimpleMode;
        protected IGenericArmAbonent localOrganization;

        private static string tempPath;
        private static string productName = "Courier.NET";
        private static string productVersion;

        /// <summary>
        /// Папка с программой (для настроек, html и т.п.)
        /// </summary>
        public string ProgramDirectory
        {
            get { return programDirectory(); }
        }

        private static string programDirectory()
        {
            return Path.GetDirectoryName(typeof(GenericArmEngine).Assembly.Location);
        }

        public GenericArmEngine()
        {
            genericInstance = this;
        }

        public static GenericArmEngine getGenericEngineInstance()
        {
            return genericInstance;
        }

        #region static
        /// <summary>
        /// Режим разработчика (дополнительные элементы и отладочный вывод)
        /// </summary>
        public static bool devMode { get; set; }

        /// <summary>
        /// Выставляется плагином, если он сам переключил папку после действия
        /// </summary>
        public static bool FolderWasChanged { get; set; }

        /// <summary>
        /// Выставляется плагином, если он сам обновил счетчики папок после действия
        /// </summary>
        public static bool HotCountsWereUpdated { get; set; }

        /// <summary>
        /// Список действий АРМа (загружается из XML действий); тот же, что GenericArmGUI.ActionList
        /// </summary>
        public static GenericArmActions ActionList { get; set; }

        /// <summary>
        /// Папки АРМа
        /// </summary>
        public static GenericArmFolders Folders { get; set; }

        /// <summary>
        /// Формат даты дд.мм.гггг
        /// </summary>
        public static IFormatProvider providerDMY
        {
            get
            {
                DateTimeFormatInfo fi = (DateTimeFormatInfo)CultureInfo.InvariantCulture.DateTimeFormat.Clone();
                fi.ShortDatePattern = "dd.MM.yyyy";
                fi.DateSeparator = ".";
                return fi;
            }
        }

        /// <summary>
        /// Папка временных файлов (tmp рядом с программой), создается при первом обращении
        /// </summary>
        public static string TempPath
        {
            get
            {
                if (tempPath == null)
                {
                    tempPath = Path.Combine(programDirectory(), "tmp");
                }
                if (!Directory.Exists(tempPath))
                    Directory.CreateDirectory(tempPath);
                return tempPath;
            }
            set { tempPath = value; }
        }

        public static string ProductName
        {
            get { return productName; }
            set { productName = value; }
        }

        public static string ProductVersion
        {
            get
            {
                if (productVersion == null)
                {
                    Version v = typeof(GenericArmEngine).Assembly.GetName().Version;
                    productVersion = v.Major + "." + v.Minor + "." + v.Build;
                }
                return productVersion;
            }
        }

        public static string ProductFullName
        {
            get { return ProductName + " " + ProductVersion; }
        }

        public static string SupportEmail
        {
            get { return settingOfInstance("SupportIS", "Email", ""); }
        }

        public static string SupportFAQ
        {
            get { return settingOfInstance("OnlineService", "FAQURL", ""); }
        }

        public static string SupportForum
        {
            get { return settingOfInstance("OnlineService", "ForumURL", ""); }
        }

        /// <summary>
        /// Кто обращается в техподдержку: код текущей организации
        /// </summary>
        public virtual string getUserSupportIdentifier()
        {
            return localOrganization == null ? "" : localOrganization.code;
        }

        /// <summary>
        /// Передать файлы диагностики в техподдержку плагином; false - плагина пересылки нет, письмо составит вызывающий
        /// </summary>
        public virtual bool sendLetterToSupport(string diagfile, string picfile)
        {
            return false;
        }

        private static string settingOfInstance(string section, string key, string def)
        {
            return genericInstance == null ? def : genericInstance.getSetting(section, key, def);
        }

        /// <summary>
        /// Открыть файл или URL программой, связанной с ним в системе
        /// </summary>
        public static void viewInShell(string filename)
        {
            viewInShell(filename, true);
        }

        /// <summary>
        /// Открыть файл или URL программой, связанной с ним в системе
        /// </summary>
        /// <param name="filename">файл или URL</param>
        /// <param name="checkExists">проверять наличие файла (для файлов, не для URL)</param>
        public static void viewInShell(string filename, bool checkExists)
        {
            try
            {
                bool isUrl = filename.Contains("://");
                if (checkExists && !isUrl && !File.Exists(filename))
                {
                    GenericArmGUI.getInstance().showErrorMessage("Файл " + filename + " не найден!");
                    return;
                }
                Process.Start(new ProcessStartInfo(filename) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                RennefenLogger.error("Не удалось открыть " + filename, ex);
                GenericArmGUI.getInstance().showErrorMessage("Не удалось открыть " + filename + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Сохранить содержимое во временный файл с указанным именем и открыть его
        /// </summary>
        public static void viewInShell(string filename, byte[] content)
        {
            string tmp = Path.Combine(TempPath, Path.GetFileName(filename));
            File.WriteAllBytes(tmp, content);
            viewInShell(tmp, true);
        }
        #endregion

        #region settings
        /// <summary>
        /// Загруженные настройки (корневой элемент Settings)
        /// </summary>
        public XmlDocument Settings
        {
            get { return settings; }
        }

        /// <summary>
        /// Загружает настройки из файла; без имени - settings.xml из папки программы (или её подпапки config)
        /// </summary>
        public virtual void loadSettings(string filename = null)
        {
            if (filename == null)
            {
                filename = Path.Combine(ProgramDirectory, SETTINGS_FILE_NAME);
                if (!File.Exists(filename))
                    filename = Path.Combine(Path.Combine(ProgramDirectory, "config"), SETTINGS_FILE_NAME);
            }
            XmlDocument doc = new XmlDocument();
            if (File.Exists(filename))
            {
                doc.Load(filename);
            }
            else
            {
                RennefenLogger.warn("Файл настроек " + filename + " не найден, используются значения по умолчанию");
                doc.LoadXml("<Settings/>");
            }
            settings = doc;
            devMode = getBoolSetting("Debug", "DevMode", devMode);
        }

        public string getSetting(string section, string key)
        {
            return getSetting(section, key, "");
        }

        /// <summary>
        /// Значение атрибута key элемента Settings/section, либо defaultValue
        /// </summary>
        public virtual string getSetting(string section, string key, string defaultValue)
        {
            XmlElement root = settings == null ? null : settings.DocumentElement;
            if (root == null)
                return defaultValue;
            foreach (XmlNode node in root.ChildNodes)
            {
                if (node.NodeType != XmlNodeType.Element || node.Name != section)
                    continue;
                XmlAttribute attr = node.Attributes[key];
                if (attr != null)
                    return attr.Value;
            }
            return defaultValue;
        }

        public bool getBoolSetting(string section, string key, bool defaultValue)
        {
            string val = getSetting(section, key, null);
            if (String.IsNullOrEmpty(val))
                return defaultValue;
            val = val.Trim();
            if (val.Equals("true", StringComparison.OrdinalIgnoreCase) || val == "1" || val.Equals("yes", StringComparison.OrdinalIgnoreCase))
                return true;
            if (val.Equals("false", StringComparison.OrdinalIgnoreCase) || val == "0" || val.Equals("no", StringComparison.OrdinalIgnoreCase))
                return false;
            return defaultValue;
        }

        public int getIntSetting(string section, string key, int defaultValue)
        {
            int res;
            return Int32.TryParse(getSetting(section, key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out res) ? res : defaultValue;
        }

        public DateTime getDateSetting(string section, string key, DateTime defaultValue)
        {
            string val = getSetting(section, key, null);
            DateTime res;
            if (!String.IsNullOrEmpty(val) &&
                DateTime.TryParseExact(val.Trim(), new string[] { "dd.MM.yyyy", "yyyy-MM-dd" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out res))
                return res;
            return defaultValue;
        }
        #endregion

        #region DB
        /// <summary>
        /// Адаптер БД текущего соединения
        /// </summary>
        public ICourierDBAdapter dbAdapter
        {
            get { return adapter; }
            set { adapter = value; }
        }

        /// <summary>
        /// Тип (провайдер) БД текущего соединения
        /// </summary>
        public string dbProv
        {
            get { return adapter == null ? "" : adapter.getDBType(); }
        }

        /// <summary>
        /// Открытое соединение программы с БД (одно на все вызовы; открывается заново, если его закрыли)
        /// </summary>
        public DbConnection getDBConnection()
        {
            if (adapter == null)
                throw new InvalidOperationException("Соединение с БД не установлено");
            if (connection == null || connectionAdapter != adapter || connection.State != System.Data.ConnectionState.Open)
            {
                connection = adapter.getDBConnection();
                connectionAdapter = adapter;
                connection.Open();
            }
            return connection;
        }

        private DbConnection connection;
        private ICourierDBAdapter connectionAdapter;

        public ICourierDBAdapter getDBAdapter()
        {
            return adapter;
        }
        #endregion

        #region GUI & plugins
        public GenericArmGUI getGUI()
        {
            return gui;
        }

        public void setGUI(GenericArmGUI gui)
        {
            this.gui = gui;
            if (pluginsManager != null)
                pluginsManager.Gui = gui;
        }

        public GenericPluginsManager GenericPluginsManager
        {
            get { return pluginsManager; }
        }

        /// <summary>
        /// Упрощенный режим интерфейса
        /// </summary>
        public bool IsSimpleMode
        {
            get { return isSimpleMode; }
            set { isSimpleMode = value; }
        }

        public IGenericArmAbonent LocalOrganization
        {
            get { return localOrganization; }
        }

        /// <summary>
        /// Выполнить действие по строке "ТЕГ параметры" (как из меню, панели или ссылки #cc_action_)
        /// </summary>
        /// <returns>true, если действие найдено и выполнено</returns>
        public virtual bool performAction(string actionWithParams)
        {
            if (String.IsNullOrEmpty(actionWithParams))
                return false;
            string tag = actionWithParams.Trim();
            string parameter = "";
            int sep = tag.IndexOf(' ');
            if (sep > 0)
            {
                parameter = tag.Substring(sep + 1).Trim();
                tag = tag.Substring(0, sep);
            }
            GenericArmAction action = ActionList == null ? null : ActionList.getAction(tag);
            if (action == null)
            {
                RennefenLogger.warn("Действие " + tag + " не найдено");
                if (gui != null)
                    gui.showWarningMessage("Для действия [" + tag + "] не найдено описание!");
                return false;
            }
            calcActionState(action, gui == null ? new List<IGenericArmDocument>() : gui.getSelectedDocs());
            return action.execute(parameter);
        }

        /// <summary>
        /// Вычисляет доступность действия для выбранных документов: документное действие доступно,
        /// если хотя бы для одного документа его плагин разрешает действие
        /// </summary>
        public virtual void calcActionState(GenericArmAction action, List<IGenericArmDocument> selectedDocs)
        {
            if (!action.isDocOriented())
            {
                action.ActionEnabled = isActionAvailable(action);
                return;
            }
            bool enabled = false;
            bool advertised = false;
            if (selectedDocs != null && pluginsManager != null)
            {
                foreach (IGenericArmDocument doc in selectedDocs)
                {
                    IGenericArmDocumentPlugin plugin = pluginsManager.getDocPlugin(doc);
                    if (plugin == null)
                        continue;
                    if (plugin.isActionEnabled(action.ActionTagName))
                    {
                        enabled = true;
                        advertised |= plugin.isActionAdvertised(action.ActionTagName);
                    }
                }
            }
            action.ActionEnabled = enabled;
            action.ActionAdvertised = advertised;
        }
        #endregion

        #region certificates
        /// <summary>
        /// Проверка срока действия сертификата
        /// </summary>
        /// <param name="cert">сертификат</param>
        /// <param name="askToIgnore">при недействительном сертификате спросить пользователя, продолжать ли;
        /// иначе - исключение</param>
        /// <returns>true, если сертификат действителен; false - недействителен, но пользователь решил продолжить</returns>
        public bool checkCertificate(X509Certificate2 cert, bool askToIgnore)
        {
            if (cert == null)
                throw new Exception("Сертификат не указан!");
            return checkCertificatePeriod(cert.Subject + " (" + cert.Thumbprint + ")", cert.NotBefore, cert.NotAfter, askToIgnore);
        }

        protected bool checkCertificatePeriod(string certName, DateTime notBefore, DateTime notAfter, bool askToIgnore)
        {
            DateTime now = DateTime.Now;
            if (now >= notBefore && now <= notAfter)
                return true;
            string msg = "Сертификат " + certName + " недействителен: срок действия с " +
                notBefore.ToString("dd.MM.yyyy") + " по " + notAfter.ToString("dd.MM.yyyy");
            RennefenLogger.warn(msg);
            if (askToIgnore && gui != null && gui.showWarningDlg(msg + "\r\nПродолжить, игнорируя это?"))
                return false;
            throw new Exception(msg);
        }
        #endregion

        /// <summary>
        /// Недокументное действие доступно для типа текущей организации (AbnType, типы через запятую)
        /// и в текущем режиме своего плагина (IActionPluginExt.isAvailableInCurrentMode)
        /// </summary>
        protected bool isActionAvailable(GenericArmAction action)
        {
            if (!String.IsNullOrEmpty(action.abnType) && localOrganization != null
                && Array.IndexOf(action.abnType.Split(','), localOrganization.type) < 0)
                return false;
            try
            {
                return action.isAvailableInCurrentMode();
            }
            catch (Exception ex)
            {
                RennefenLogger.warn("Доступность действия " + action.ActionTagName + ": " + ex.Message);
                return true;
            }
        }
    }
}
