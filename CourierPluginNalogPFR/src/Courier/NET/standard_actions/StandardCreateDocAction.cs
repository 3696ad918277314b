/*
 * Implements the manual "create document" action. It parses a space-separated "type code version"
 * parameter and looks up the matching create-document plugin through the engine's PluginsManager.
 * Every createDocument overload ends in the one that takes an explicit plugin. That overload
 * checks that the local organization may create this type and lets the plugin create the document.
 * If creation throws, it deletes the half-made document with its dependencies. It then starts the
 * filling wizard or switches the GUI to the DRAFT folder, depending on the WizardMode setting.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using MelveLin.engine;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;

namespace Courier.NET.standard_actions
{
    /// <summary>
    /// Стандартное действие "Создать документ" - его выполнить можно только вручную из меню Действия
    /// </summary>
    [Plugin]
    public class StandardCreateDocAction : IActionPlugin
    {
        /// <summary>
        /// Лицензия на действия, которые её требуют: без действующей лицензии - false
        /// </summary>
        public static bool checkLicenseIfNeeded()
        {
            // The && short-circuits, so this returns false when no engine instance exists yet,
            // instead of calling checkCurrentLicense on null.
            return CourierEngine.Instance != null && CourierEngine.Instance.checkCurrentLicense();
        }

        public bool execute(GenericArmEngine engine, string parameter)
        {
            return this.execute(engine as CourierEngine, parameter);
        }

        public bool execute(CourierEngine engine, string parameter)
        {
            if (string.IsNullOrEmpty(parameter))
            {
                ((GenericArmGUI)engine.getGUI()).openUrl(Application.StartupPath + @"/html/createdocument.htm");
                // With no parameter, only the help page is opened, and false is reported because
                // no document was created.
                return false;
            }

            //Разобрать тип документа code version
            string[] parms = parameter.Split(new char[] { ' ' }) ; //separate into parameters
            string type = "";
            string code = "";
            string version = "";
            try
            {
                type = parms[0];
                code = parms[1];
                version = parms[2];
            }
            catch (System.Exception)
            { }

            return createDocument(engine, type, code, version, null);
        }

        public bool createDocument(CourierEngine engine, string doctype, string code, string version, CourierDocument docToClone, CourierDocument originalDocument = null)
        {
            ICreateDocPlugin cdPlugin = engine.PluginsManager.getCreateDocPlugin(doctype, code, version);
            return createDocument(engine, doctype, code, version, cdPlugin, docToClone, originalDocument);
        }           
            
        public bool createDocument(CourierEngine engine, string doctype, string code, string version, ICreateDocPlugin plugin, CourierDocument docToClone, CourierDocument originalDocument, Dictionary<string, object> extraData)
        {
            if (plugin == null) plugin = engine.PluginsManager.getCreateDocPlugin(doctype, code, version);
            // extraData reaches only plugins derived from DefaultCreateDocPlugin; any other plugin
            // never receives it.
            if (plugin is DefaultCreateDocPlugin) (plugin as DefaultCreateDocPlugin).extraData = extraData;
            return createDocument(engine, doctype, code, version, plugin, docToClone, originalDocument);
        }

        public bool createDocument(CourierEngine engine, string doctype, string code, string version, ICreateDocPlugin plugin, CourierDocument docToClone, CourierDocument originalDocument = null)
        {
            if (plugin == null) plugin = engine.PluginsManager.getCreateDocPlugin(doctype, code, version);
            // A null originalDocument is never written, so it cannot overwrite a value the plugin
            // already holds.
            if (originalDocument != null && plugin is DefaultCreateDocPlugin) (plugin as DefaultCreateDocPlugin).originalDocument = originalDocument;

            //Определить, есть ли разрешение на такой тип документа для текущей организации
            CourierAbonent abn = engine.LocalOrganization;

            // Permission is checked before createDoc runs, so nothing is created for an
            // organization that may not use this type; the warning names the triple and the
            // organization.
            if (!plugin.isAvailableForAbonent(abn))
            {
                ((GenericArmGUI)engine.getGUI()).showWarningMessage("Создание данного типа (" + doctype + " " + code + " " + version + ") документов недоступно для выбранной организации-отправителя " 
                    + abn.type + " " + abn.code + " " + abn.Name);
                return false;
            }

            //Вызвать плагин создания документа этого подтипа
            try
            {
                //Вернуть false, если было нажато Отмена
                if (plugin.createDoc(doctype, code, version, docToClone) == null) return false; 
            }
            catch
            {
                //Если что-то пошло не так, удалить документ из БД
                IGenericArmDocument doc = plugin.getDocument();
                // Whatever document the plugin had produced before the exception is removed
                // together with its dependencies.
                if (doc != null)
                    (doc as CourierDocument).deleteWithDependencies();
                // A bare throw rethrows the original exception with its stack trace.
                throw;
            }

            //Запустить помощника по заполнению, если не нажато Отмена
            if (engine.getSetting("GUI", "WizardMode", "true").Equals("true", System.StringComparison.OrdinalIgnoreCase) && plugin.getDocument() != null)
            {
                // The wizard runs only when the state is exactly CHECKED; any other state,
                // including null, only shows a warning.
                string state = plugin.getDocument().state;
                if (state != "CHECKED")
                    ((GenericArmGUI)CourierGUI.Instance).showWarningMessage("Поскольку документ не прошел проверку ФЛК, Помощник не будет запущен.\r\nОткройте документ на редактирование и устраните ошибки, а затем запустите Помощника вручную!");
                else
                {
                    CourierDocWizard wzd = new CourierDocWizard(plugin.getDocument() as CourierDocument);
                    // Folder counters and the document list are refreshed only when Run returns
                    // true.
                    if (wzd.Run())
                    {
                        ((GenericArmGUI)engine.getGUI()).MainFoldersTree.refreshHotCount();
                        ((GenericArmGUI)engine.getGUI()).refreshDocList();
                    }

                }
            }
            else
            {
                ((GenericArmGUI)engine.getGUI()).selectGUIFolder("DRAFT");
            }

            // True means createDoc returned a document, whether or not the wizard ran or
            // completed.
            return true;
        }
    }
}
