using MelveLin.engine;
using Courier.NET.engine;

using System.IO;
using Courier.NET.GUI;
using MelveLin.util;
using MelveLin.GUI;
using CourierPluginNalogPFR.standard_plugins.nalog534;

namespace CourierPluginNalogPFR.standard_actions {
    /// <summary>
    /// Перенести готовые альбомы из промежуточного каталога экспорта в каталог, из которого файлы
    /// подхватывает PRL провайдер внешней ИС.
    /// Если указаны Norravel/OutDir и Norravel/RemoteOutDir (путей для внешней ИС)
    /// </summary>
    [Plugin]
    public class ExportToNorravelPlugin : IActionPluginExt {
        
        static bool showExportErrors = true;

        public static string getNorravelOutDir() {
            CourierEngine engine = CourierEngine.Instance;
            // Without an engine both getters return "", which isExtraTransferNeeded treats as not
            // configured.
            if (engine == null)
                return "";
            return engine.getSetting("Norravel", "OutDir");
        }

        public static string getNorravelRemoteOutDir() {
            CourierEngine engine = CourierEngine.Instance;
            if (engine == null)
                return "";
            return engine.getSetting("Norravel", "RemoteOutDir");
        }

        ///<summary>
        ///Действие доступно, только если движок должен заниматься еще и переносом данных во внешнюю ИС
        ///(ключи "OutDir" и "RemoteOutDir" раздела Norravel заданы и различаются).
        ///</summary>
        public bool isAvailableInCurrentMode() {
            return isExtraTransferNeeded();
        }

        /// <summary>
        /// определить необходимость экспорта файлов во внешнюю ИС, при этом указано различие путей, куда сбрасывать файлы (физический каталог и каталог "видимый" во внешней ИС)
        /// </summary>
        public static bool isExtraTransferNeeded() {
            string outDir = getNorravelOutDir();
            string remoteOutDir = getNorravelRemoteOutDir();
            // Transfer is needed only when both paths are set and differ. They are compared
            // ignoring case, so paths that differ only in letter case count as the same folder and
            // need no transfer.
            return !string.IsNullOrEmpty(outDir) && !string.IsNullOrEmpty(remoteOutDir)
                && !outDir.Equals(remoteOutDir, System.StringComparison.OrdinalIgnoreCase);
        }
        
        ///<summary>
        ///Если есть в каталоге остаются неперепроведенные файлы (например, по ошибке), то показать об этом
        ///</summary>
        public static void checkFilesPenging() {
            // When transfer is not configured, the warning is neither raised nor cleared.
            if (!isExtraTransferNeeded())
                return;
            CourierGUI gui = CourierGUI.Instance;
            string outDir = getNorravelOutDir();
            // A missing intermediate folder is skipped silently, and any earlier warning stays as
            // it was.
            if (!Directory.Exists(outDir))
                return;
            try {
                DirectoryInfo dir = new DirectoryInfo(outDir);
                FileInfo[] files = dir.GetFiles();
                // Only files directly in the folder are counted; subfolders are ignored. The link
                // in the text starts the EXPORT_TO_RN action.
                if (files.Length > 0)
                    gui.addGenericWarning("RN_FILES_PENDING", "В промежуточном каталоге ждёт экспорта в ИС Бореал " + TextUtils.verboseFileNum(files.Length) 
                        + ". {Произвести перенос сейчас|#cc_action_EXPORT_TO_RN}"); 
                else {  // очистить предупреждение (файлы были перенесены, например, в пакетном режиме)
                    gui.clearGenericWarning("RN_FILES_PENDING");
                }
            }
            catch (System.Exception ex) {
                // The key lets the user suppress this message until restart.
                CourierGUI.Instance.showWarningMessage("Ошибка проверки временного каталога экспорта ИС Бореал (возможно, указан ошибочный путь или отсутствует доступ): "
                    + ex.Message, new MelveLin.GUI.CustomDialogBox.NeverAskAgainInfo() {
                        Text = "Не выводить больше подобные сообщения до рестарта",
                        Key = "EXPORT_RN_CHECK_PATH_ERROR"
                    });
            }
        }

        ///<summary>метод выполнения действия при нажатии на клавишу</summary>
        public bool execute(GenericArmEngine engine, string parameter)
        {
            // параметры:
            // пусто - перенести файлы из каталога экспорта в каталог, откуда экспортёр их читает (забирает)
            // "CHECK" - проверить не остались ли в каталоге файлы, и сказать об этом пользователю, если остались
            if (parameter == "CHECK") {
                // "CHECK" only reports. Any other value, including null or empty, performs the
                // transfer. Both branches return true because failures are reported through
                // messages.
                checkFilesPenging();
                return true;
            }
            else {
                exportToNorravelRemoteDir();                
                return true;
            }
		}

        /// <summary>
        /// перенести файлы из каталога экспорта в удалённый каталог, откуда экспортёр их читает (забирает)
        /// </summary>
        public static void exportToNorravelRemoteDir() {
            // Holds the file being moved so the error message can name it. Empty means the failure
            // happened before the first file, while the folders were being checked or listed.
            string lastFname = "";  // 2.5.3.15
            try {
                CourierGUI gui = CourierGUI.Instance;
                string outDir = getNorravelOutDir();
                string remoteOutDir = getNorravelRemoteOutDir();
                // The remote folder is never created here. A missing intermediate folder makes
                // GetFiles throw, which is reported as the folder-listing stage.
                if (!Directory.Exists(remoteOutDir))
                    throw new System.Exception("Не обнаружен каталог ИС Бореал (должен быть создан): " + remoteOutDir);
                DirectoryInfo dir = new DirectoryInfo(outDir);
                FileInfo[] files = dir.GetFiles();
                // The first failing file stops the loop. The rest stay in the intermediate folder,
                // and the final check reports them.
                foreach (FileInfo file in files) {
                    lastFname = file.Name;
                    string destPath = Path.Combine(remoteOutDir, file.Name);
                    // если существует - то обновить (а то MOVE вызовет ошибку их того, что такой целевой файл уже есть!)
                    if (File.Exists(destPath)) {
                        RennefenLogger.info("Удаляем из каталога ИС Бореал файл " + file.Name + ", чтобы заменить актуальной версией");
                        File.Delete(destPath);
                    }
                    File.Move(file.FullName, destPath);
                    RennefenLogger.info("Перенесли файл " + file.Name + " в каталог ИС Бореал");
                    if (File.Exists(file.FullName)) {
                        // 2.6.3.15 (для надёжности - если файл не был удалён при перемещении, удаляем его явно)
                        File.Delete(file.FullName);
                        RennefenLogger.info("Удалили файл " + file.Name + " в промежуточном каталоге (не удалился при MOVE)");
                    }
                }
            }
            catch (System.Exception ex) {
                string fname = string.IsNullOrEmpty(lastFname) ? "файлов (стадия опроса каталогов)" : "файла '" + lastFname + "'"; 
                CourierGUI.Instance.showWarningMessage("Ошибка переноса " + fname + " в ИС Бореал из временного каталога (возможно, указан ошибочный путь или отсутствует доступ): "
                    + ex.Message, new MelveLin.GUI.CustomDialogBox.NeverAskAgainInfo() {
                        Text = "Не выводить больше подобные сообщения до рестарта",
                        Key = "EXPORT_RN_TRANSFER_ERROR"
                    });
            }
            // Runs after both success and failure, so the warning reflects whatever is still left.
            checkFilesPenging();
        }

    }
}
