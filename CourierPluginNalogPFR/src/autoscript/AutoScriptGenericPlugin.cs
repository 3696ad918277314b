/*
 * Base for auto-script plugins that run an import, sign, encrypt and exchange pass for one
 * organization. execute first goes through showSettingsForm, which loads the XML settings under
 * the config folder, fills the dialog, reads it back and saves. It then hands runScript to a log
 * monitor timer. Subclasses supply the settings file name, the dialog, the import step and the
 * abonent type, and may add settings or actions through the empty virtual hooks. The Is*Active
 * flags and the selected target type are shared by the dialog, the XML persistence and runScript.
 */
using Courier.NET.DB;
using Courier.NET.engine;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System;
using MelveLin.engine;
using System.Windows.Forms;
using MelveLin.util;
using Courier.NET.GUI;
using System.ComponentModel;
using MelveLin.GUI;

namespace CourierPluginNalogPFR.autoscript
{
    public abstract class AutoScriptGenericPlugin : IAutoScriptPlugin, IActionPluginExt
    {
        /// <summary>
        /// isAbonentSelected acts only on CURRENT, ALL and ALL_CHECKED; any other value selects no
        /// abonent.
        /// </summary>
        public enum SelectedAbnsType { CURRENT, CURRENT_AND_FILIALS, ALL, UL, FL, ALL_CHECKED };

        public bool IsActive { get; set; }
        protected CourierEngine engine;        
       

        /// <summary>
        /// Human-readable label of the current target choice, used by verboseSettings.
        /// </summary>
        protected string selectedAbnsText;

        /// <summary>
        /// Stays CURRENT when no settings file exists yet.
        /// </summary>
        protected SelectedAbnsType selectedAbnsType = SelectedAbnsType.CURRENT;

        /// <summary>
        /// These three lists are parallel: entry i in each describes the same choice. The dialog,
        /// saveSettings and loadSettings translate between enum, stored code and label by index, so
        /// the lists must stay aligned. init replaces all three with matching three-entry lists.
        /// </summary>
        protected List<SelectedAbnsType> selTypes = new List<SelectedAbnsType>() { SelectedAbnsType.CURRENT, SelectedAbnsType.ALL, SelectedAbnsType.UL, SelectedAbnsType.FL, SelectedAbnsType.ALL_CHECKED };
        protected List<string> selTypesS = new List<string>() { "CURRENT", "CURRENT_AND_FILIALS", "ALL", "UL", "FL", "ALL_CHECKED" };
        protected List<string> selTypesText = new List<string>() { "Текущая организация", "Текущая организация и филиалы", "Все абоненты", "Все ЮЛ", "Все ФЛ", "Все помеченные для обмена" };

       
        /// <summary>
        /// Handed to every document plugin during the signing step, so documents signed in one run
        /// share the same context.
        /// </summary>
        protected Dictionary<string, object> multiDocContext = new Dictionary<string, object>();
        /// <summary>
        /// Full path under the application's config folder; it stays null if construction was
        /// skipped during plugin loading.
        /// </summary>
        protected string settingsFilename;
        
        public AutoScriptGenericPlugin() 
        {  
            // While plugins are being loaded, no path is built and init is not run, so engine and
            // the settings path stay unset.
            if (GenericPluginsManager.pluginsLoadingInProgress) return;
            settingsFilename = Application.StartupPath + "\\config\\" + getSettingsFileName();            
            init();
        }

        /// <summary>
        /// Called from the base constructor, before any subclass constructor body runs, so it must
        /// not depend on subclass constructor state.
        /// </summary>
        protected abstract string getSettingsFileName();
        protected virtual void init()
        {
            engine = CourierEngine.Instance;
            selTypesS = new List<string>() { "CURRENT", "ALL", "ALL_CHECKED" };
            selTypes = new List<SelectedAbnsType>() { SelectedAbnsType.CURRENT, SelectedAbnsType.ALL, SelectedAbnsType.ALL_CHECKED };
            selTypesText = new List<string>() { "Текущая организация", "Все абоненты", "Все помеченные для обмена" };
            selectedAbnsText = selTypesText[0];
        }

        protected abstract AutoScriptAllExchangeSettingsForm loadSetttingsForm();
        protected abstract void performImport(CourierAbonent abn);
        /// <summary>
        /// Returns the non-deleted, non-blocked abonents of type abnType that are linked as
        /// USER_ABN_ID to a non-deleted user with the current login.
        /// </summary>
        public List<CourierAbonent> getTargetAccounts()
        {
            String curUserLogin = CourierEngine.Instance.User.login;
            var ress = AGenericDBRecord.select<CourierAbonent>("SELECT * FROM ABONENTS WHERE ABN_ID IN (SELECT USER_ABN_ID FROM USERS WHERE USER_LOGIN = @param1 AND USER_DELETED=0) AND ABN_DELETED=0 AND ABN_BLOCKED=0 AND ABN_TYPE=@param2", curUserLogin, abnType);

            return ress;
        }

        /// <summary>
        /// Set by subclass init; it filters abonents both in the SQL query and again in
        /// getSelectedAccounts.
        /// </summary>
        protected string abnType;

        /// <summary>
        /// Saved settings are loaded before the dialog opens, so it shows the stored values. Cancel
        /// returns false without saving, but the fields keep what loadSettings read. OK copies
        /// every control back and writes the file at once. Example: a stored ALL maps to index 1,
        /// so "Все абоненты" is preselected.
        /// </summary>
        public bool showSettingsForm()
        {
            using (var frm = loadSetttingsForm())
            {
                loadSettings();
                frm.ImportAllBox.Checked = IsImportActive;
                frm.SignAllBox.Checked = IsSignActive;
                frm.EncryptAllBox.Checked = IsEncryptActive;
                frm.ExchangeBox.Checked = IsExchangeActive;
                frm.ImportFolderEdit.Text = ImportFolder;
                frm.ImportFromSubfoldersBox.Checked = IsImportFromSubfolders;

                frm.TargetAbonentsBox.Items.Clear();
                for (int i = 0; i < selTypes.Count; i++)
                {
                    frm.TargetAbonentsBox.Items.Add(new TextAndValueItem(selTypesText[i], selTypesS[i]));
                }
                int ind = selTypes.IndexOf(selectedAbnsType);
                // A type missing from the current list falls back to the first entry.
                if (ind < 0) ind = 0;
                frm.TargetAbonentsBox.SelectedIndex = ind;
                
                fillSettingsFormExtra(frm);
                if (frm.ShowDialog() != DialogResult.OK) return false;
                ind = frm.TargetAbonentsBox.SelectedIndex;
                // SelectedIndex is -1 when nothing is selected, so the first entry is used
                // instead.
                if (ind < 0) ind = 0;
                selectedAbnsType = selTypes[ind];                
                selectedAbnsText = selTypesText[ind];
                IsImportActive = frm.ImportAllBox.Checked;
                IsSignActive = frm.SignAllBox.Checked;
                IsEncryptActive = frm.EncryptAllBox.Checked;
                IsExchangeActive = frm.ExchangeBox.Checked;
                ImportFolder = frm.ImportFolderEdit.Text;
                IsImportFromSubfolders = frm.ImportFromSubfoldersBox.Checked;
                readSettingsFormExtra(frm);

                saveSettings();
            }
            return true;
        }

        protected virtual void readSettingsFormExtra(AutoScriptAllExchangeSettingsForm frm)
        {

        }

        protected virtual void fillSettingsFormExtra(AutoScriptAllExchangeSettingsForm frm)
        {

        }

        /// <summary>
        /// Rebuilds the whole document each time and overwrites the file. Flags are stored as
        /// bool.ToString text ("True"/"False"), which loadSettings matches case-insensitively.
        /// </summary>
        public void saveSettings()
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement root = xmlDoc.AppendNode("Settings");
            // selectedAbnsType must be present in selTypes, since its index picks the stored code.
            root.setAttrValue("TargetAbns", selTypesS[selTypes.IndexOf(selectedAbnsType)]);
            // The folder text is stored only while import is on. After saving with import off, the
            // next load sets ImportFolder to an empty string.
            var impEl = root.AppendNode("Import", IsImportActive ? ImportFolder : "");
            impEl.setAttrValue("IsImportActive", IsImportActive.ToString());
            impEl.setAttrValue("IsImportFromSubfolders", IsImportFromSubfolders.ToString());
            root.setAttrValue("IsSignActive", IsSignActive.ToString());
            root.setAttrValue("IsEncryptActive", IsEncryptActive.ToString());
            root.setAttrValue("IsExchangeActive", IsExchangeActive.ToString());
            root.setAttrValue("IsActive", IsActive.ToString());
            
            saveSettingsExtra(root);

            File.WriteAllBytes(settingsFilename, xmlDoc.saveIn1251());
        }

        protected virtual void saveSettingsExtra(XmlElement root)
        {

        }

        public void loadSettings()
        {

            // With no file, every field keeps its current value.
            if (!File.Exists(settingsFilename)) return;
            XmlDocument xmlDoc = new XmlDocument();
            // A null resolver stops external references in the XML from being fetched.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(settingsFilename);
            try
            {
                XmlElement root = xmlDoc.DocumentElement;
                // Maps the stored code to the enum and label by index. Example: "ALL_CHECKED" is
                // index 2, giving ALL_CHECKED and "Все помеченные для обмена". A code that is not
                // in the list throws here, so none of the later fields are read and only the
                // warning is shown.
                selectedAbnsType = selTypes[selTypesS.IndexOf(root.getAttrValue("TargetAbns", "CURRENT"))];
                selectedAbnsText = selTypesText[selTypes.IndexOf(selectedAbnsType)];
                // A missing attribute counts as true for these flags, while IsActive defaults to
                // false.
                IsSignActive = root.getAttrValue("IsSignActive", "true").Equals("true", StringComparison.OrdinalIgnoreCase);
                IsEncryptActive = root.getAttrValue("IsEncryptActive", "true").Equals("true", StringComparison.OrdinalIgnoreCase);
                IsExchangeActive = root.getAttrValue("IsExchangeActive", "true").Equals("true", StringComparison.OrdinalIgnoreCase);

                var importNode = root.getFirstSubnodeByTag("Import");
                IsImportActive = importNode.getAttrValue("IsImportActive", "true").Equals("true", StringComparison.OrdinalIgnoreCase);                
                IsImportFromSubfolders = importNode.getAttrValue("IsImportFromSubfolders", "true").Equals("true", StringComparison.OrdinalIgnoreCase);
                IsActive = root.getAttrValue("IsActive", "false").Equals("true", StringComparison.OrdinalIgnoreCase);

                // The element text holds the folder, or an empty string if it was saved with
                // import off.
                ImportFolder = importNode.InnerText;

                loadSettingsExtra(root);
            }
            catch (Exception e)
            {

                CourierGUI.Instance.showWarningMessage("Не удалось прочитать настройки " + settingsFilename + e.Message);
            }
        }

        protected virtual void loadSettingsExtra(XmlElement root)
        {

        }
        
        /// <summary>
        /// Keeps each target abonent of the plugin's type that both the selection rule and the
        /// subclass suitability check accept.
        /// </summary>
        public virtual List<CourierAbonent> getSelectedAccounts()
        {
            var res = new List<CourierAbonent>();            
            var trgAbns = getTargetAccounts();
            foreach (var abn in trgAbns)
            {
                if (abn.type != abnType) continue;
                if (isAbonentSelected(abn) && isAbonentSuitable(abn)) res.Add(abn);
            }
            return res;
        }

        protected virtual bool isAbonentSelected(CourierAbonent abn)
        {
            bool res = false;            
            switch (selectedAbnsType)
            {
                // Selects only the local organization, compared by Id.
                case SelectedAbnsType.CURRENT: res = abn.Id == CourierEngine.Instance.LocalOrganization.Id;
                    break;
                case SelectedAbnsType.ALL: res = true;
                    break;                
                // Any value other than "false" (case-insensitive), including an empty one, counts
                // as checked.
                case SelectedAbnsType.ALL_CHECKED: res = !abn.getExtProperty("AutoCheckMail").ToLower().Equals("false");
                    break;
            }
            return res;

        }

        /// <summary>
        /// Override point for subclass filtering; the base accepts everyone.
        /// </summary>
        protected virtual bool isAbonentSuitable(CourierAbonent abn)
        {
            return true;
        }        
        

        /// <summary>
        /// In corporate mode availability follows the license check; otherwise the plugin is always
        /// available.
        /// </summary>
        public virtual bool isAvailableInCurrentMode()
        {
            if (CourierEngine.CorporateMode)
            {
                return CourierEngine.Instance.checkCurrentLicense();
            }
            return true;
        }        

        #region IAutoScriptPlugin Members

        [DefaultValue(true)]
        public bool IsImportActive { get; set; }

        /// <summary>
        /// Returns outgoing documents (DOC_INCOMING=0) sent by the local organization in the given
        /// state. engine must already be set.
        /// </summary>
        protected List<CourierDocument> getOutcomingByState(string state)
        {
            return CourierDocument.getAll<CourierDocument>("DOC_INCOMING=0 AND DOC_SENDER_ABN_ID=@param1 AND DOC_STATE=@param2", "DOC_ID", engine.LocalOrganization.Id, state);
        }

        [DefaultValue(true)]
        public bool IsSignActive { get; set; }

        [DefaultValue(true)]
        public bool IsEncryptActive { get; set; }

        [DefaultValue(true)]
        public bool IsExchangeActive { get; set; }

        /// <summary>
        /// DefaultValue is metadata only; the property starts as null until it is loaded or set
        /// from the dialog.
        /// </summary>
        [DefaultValue("c:\\Import\\")]
        public string ImportFolder { get; set; }



        [DefaultValue(true)]
        public bool IsImportFromSubfolders { get; set; }

        /// <summary>
        /// Example: all abonents, import from c:\Import, sign and exchange on gives "Все абоненты.
        /// Импорт из c:\Import\r\nПодпись Обмен ".
        /// </summary>
        public virtual string verboseSettings()
        {
            return selectedAbnsText + ". " + (IsImportActive ? "Импорт из " + ImportFolder + "\r\n" : IsImportFromSubfolders ? " (с подкаталогами)" : "") + (IsSignActive ? "Подпись " : "") + (IsEncryptActive ? "Шифрование " : "") + (IsExchangeActive ? "Обмен " : "");
        }

        /// <summary>
        /// Publishes the current step and refreshes the monitor label if a monitor exists. Any
        /// exception is swallowed so that a status display error cannot stop the run.
        /// </summary>
        protected void updateStateLabel(string state)
        {
            try
            {
                AutoScripterSettings.CurrentOperation = state;
                LogMonitorForm.Instance?.refreshAutoScriptLabel();
            }
            catch { }
        }

        /// <summary>
        /// Запуск из меню: настройки (сохраненные в файле плагина), затем прогоны в окне монитора
        /// лога - первый сразу, следующие по его таймеру каждые 5 минут, пока скрипт не остановлен.
        /// </summary>
        public bool execute(GenericArmEngine eng, string parameter)
        {
            engine = eng as CourierEngine;
            if (!showSettingsForm()) return false;
            // Clears a previous cancel and marks the script running before the monitor starts its
            // runs.
            AutoScripterSettings.IsAutoScripterCancelled = false;
            AutoScripterSettings.IsAutoScriptRunning = true;
            LogMonitorForm monitor = new LogMonitorForm();
            // 5 * 60 * 1000 = 300000 ms, the interval between timer runs.
            monitor.setAutoScriptTimer(5 * 60 * 1000, () => runScript(eng, parameter));
            // Closing the monitor is what marks the script as no longer running.
            monitor.FormClosed += (s, e) => AutoScripterSettings.IsAutoScriptRunning = false;
            monitor.Show();
            return true;
        }

        /// <summary>
        /// Stages run in a fixed order: import, sign CHECKED documents, encrypt SIGNED documents,
        /// then exchange and extra actions. Because encryption queries SIGNED only after signing
        /// finishes, a document whose state becomes SIGNED in this run is also encrypted in it. A
        /// cancel returns true at once, skipping later stages and leaving the status label set.
        /// </summary>
        public bool runScript(GenericArmEngine eng, string parameter)
        {
            engine = eng as CourierEngine;
            CourierAbonent org = engine.LocalOrganization;
            

            if (IsImportActive)
            {
                updateStateLabel("Импорт");

                // Import runs only for the local organization here, not for each selected account.
                performImport(org);

                if (AutoScripterSettings.isAutoScripterOperationShouldBreak()) return true;
            }

            if (IsSignActive)
            {
                updateStateLabel("Подпись");

                var cList = getOutcomingByState("CHECKED");
                foreach (var d in cList)
                {
                    var doc = d.getDocPlugin();
                    doc.multiDocContext = multiDocContext;
                    // Documents whose plugin does not allow the action are skipped silently.
                    if (doc.isActionEnabled("SIGN"))
                        doc.performAction("SIGN");
                    // Checked after every document, so a cancel stops the loop mid-list; the check
                    // below then skips the remaining stages.
                    if (AutoScripterSettings.isAutoScripterOperationShouldBreak()) break;
                }
                if (AutoScripterSettings.isAutoScripterOperationShouldBreak()) return true;
            }

            if (IsEncryptActive)
            {
                updateStateLabel("Шифрование");

                var sList = getOutcomingByState("SIGNED");
                foreach (var d in sList)
                {
                    var doc = d.getDocPlugin();
                    if (doc.isActionEnabled("CRYPT"))
                        doc.performAction("CRYPT");

                    if (AutoScripterSettings.isAutoScripterOperationShouldBreak()) break;
                }
                if (AutoScripterSettings.isAutoScripterOperationShouldBreak()) return true;
            }

            if (IsExchangeActive)
            {
                // Exchange is delegated to the engine's MAIL action, and no cancel check follows
                // it.
                engine.performAction("MAIL");
            }

            performExtraActions();

            // Clears the status label only when a run reaches the end.
            updateStateLabel("");
            return true;
        }

        protected virtual void performExtraActions()
        {

        }

        #endregion
    }
}
