/*
 * Runs the scheduled exchange for the tax direction by overriding hooks of
 * AutoScriptGenericPlugin. It picks abonents by the chosen selection mode and, for each one, sends
 * a fixed series of IMPORT commands to the engine over that abonent's import folder. It keeps its
 * extra settings (the opis folder, KPP and signer) in an "Opis" XML node and in the settings form.
 * When IsOpisActive is set, it also scans the opis folder: each subfolder is matched to a
 * processed document through an attachment named after the folder, handed to a fresh
 * IOpisAutoFiller, and then moved to Processed or Error.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using MelveLin.engine;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.Utils;
using CourierPluginNalogPFR.autoscript.FZ229;

namespace CourierPluginNalogPFR.autoscript
{
    [PluginAttribute()]
    public class AutoScriptFNSPlugin : AutoScriptGenericPlugin
    {
        /// <summary>
        /// Prototype whose runtime type is built through its public parameterless constructor for
        /// each opis folder. It must be assigned before performImportOpis runs; if it is null,
        /// every folder fails inside the try and is moved to Error.
        /// </summary>
        public static IOpisAutoFiller example = null;
        private const string SETTINGS_FILENAME = "CourierPluginNalogPFR.autoscript.AutoScriptFNSPlugin.xml";
        /// <summary>
        /// Scanned for opis subfolders. It is written to the settings file only while IsOpisActive
        /// is true, so saving with the option off stores an empty folder.
        /// </summary>
        public string ImportOpisFolder { get; set; } = "";
        public const string PROCESSED_DIR = "Processed";
        public const string ERROR_DIR = "Error";

        /// <summary>
        /// The attribute only informs designers and serializers that read it; the property itself
        /// still starts as false until loadSettingsExtra or the form sets it.
        /// </summary>
        [DefaultValueAttribute(true)]
        public bool IsOpisActive { get; set; }

        public string PayerKPP { get; set;}
        public string SignerRefEntryGuid { get; set; }

        /// <summary>
        /// Both paths are recomputed on each performImportOpis run as the Processed and Error
        /// subfolders of ImportOpisFolder.
        /// </summary>
        private string SuccessImportOpisDir;
        private string ErrorImportOpisDir;

        protected override void init()
        {
            engine = Courier.NET.engine.CourierEngine.Instance;
            
            // The three lists are in the same order, so index i in selTypesS, selTypes and
            // selTypesText describes the same mode; a new mode must be added at the same position
            // in all three.
            selTypesS = new List<string> { "CURRENT", "CURRENT_AND_FILIALS", "ALL", "UL", "FL", "ALL_CHECKED" };
            selTypes = new List<SelectedAbnsType> { SelectedAbnsType.CURRENT, 
                SelectedAbnsType.CURRENT_AND_FILIALS, SelectedAbnsType.ALL, SelectedAbnsType.UL, SelectedAbnsType.FL, SelectedAbnsType.ALL_CHECKED };
            selTypesText = new List<string> { "Текущая организация", "Текущая организация и филиалы", "Все абоненты", "Все ЮЛ", "Все ФЛ", "Все помеченные для обмена" };

            // Defaults to the first mode's text, which is the current organization.
            selectedAbnsText = selTypesText[0];
            abnType = "НП";
        }

        /// <summary>
        /// В мигратор попадают только новые участники ГП3
        /// </summary>
        protected override bool isAbonentSuitable(CourierAbonent abn)
        {
            return GP3MigratorHelper.isNewGP3Account(abn);
        }

        protected override AutoScriptAllExchangeSettingsForm loadSetttingsForm()
        {
            return new AutoScriptFNSSettingsForm();
        }

        protected override string getSettingsFileName()
        {
            return SETTINGS_FILENAME;
        }

        protected override bool isAbonentSelected(CourierAbonent abn)
        {
            bool performAbn = false;

            // Any mode not listed here leaves performAbn false, so the abonent is skipped.
            switch (selectedAbnsType)
            {
                case SelectedAbnsType.CURRENT:
                    performAbn = abn.Id == CourierEngine.Instance.LocalOrganization.Id;
                    break;
                case SelectedAbnsType.CURRENT_AND_FILIALS:
                    performAbn = abn.CardId == CourierEngine.Instance.LocalOrganization.CardId;
                    break;
                case SelectedAbnsType.ALL:
                    performAbn = true;
                    break;
                // The type is judged only by code length: a 10-character code counts as UL and a
                // 12-character code as FL, while other lengths match neither mode.
                case SelectedAbnsType.UL:
                    performAbn = abn.code.Length == 10;
                    break;
                case SelectedAbnsType.FL:
                    performAbn = abn.code.Length == 12;
                    break;
                // The value is lowercased before comparing, so "False" also unselects the abonent;
                // any other value, including an empty one, keeps it selected.
                case SelectedAbnsType.ALL_CHECKED:
                    //если ни разу не устанавливали свойство, то считаем, что абон выбран
                    performAbn = !abn.getExtProperty("AutoCheckMail").ToLower().Equals("false");
                    break;

            }
            return performAbn;
        }

        protected override void performImport(CourierAbonent abn)
        {
            // Without a valid license nothing is imported for this abonent; the method only logs a
            // warning and returns.
            if (!engine.checkCurrentLicense())
            {
                RennefenLogger.warn("Импорт для абонента " + abn.Name + "(" + abn.CardId + 
                                  ") по направлению ФНС не запущен (скорее всего, по причине отсутствия лицензии)");
                return;
            }
            string currentImportDir = ImportFolder;
            // With subfolders on, each abonent reads its own folder, e.g. ImportFolder "C:\imp"
            // and code "7701234567" give "C:\imp\7701234567".
            if (IsImportFromSubfolders) currentImportDir = currentImportDir + "\\" + abn.code;
            if (Directory.Exists(currentImportDir))
            {
                // Spaces in the template become tabs, so "TCZAYAV534 * * " turns into
                // "TCZAYAV534\t*\t*\t" and the folder becomes the last tab-separated field of the
                // command.
                engine.performAction("IMPORT " + "TCZAYAV534 * * ".Replace(' ', '\t') + currentImportDir);
                engine.performAction("IMPORT " + "FVBG534 * * ".Replace(' ', '\t') + currentImportDir);
                // UT229 is imported in this order: the three specific codes from UT229, then
                // REESTR from UT229_REESTR, and finally the wildcard over UT229. Each step runs
                // only if its subfolder exists.
                if (Directory.Exists(currentImportDir + "/UT229"))
                    engine.performAction("IMPORT " + "UT229 1165034 * ".Replace(' ', '\t') +
                                          currentImportDir + "/UT229");
                if (Directory.Exists(currentImportDir + "/UT229"))
                    engine.performAction("IMPORT " + "UT229 1184002 * ".Replace(' ', '\t') +
                                          currentImportDir + "/UT229");
                if (Directory.Exists(currentImportDir + "/UT229"))
                    engine.performAction("IMPORT " + "UT229 1114308 * ".Replace(' ', '\t') +
                                          currentImportDir + "/UT229");

                if (Directory.Exists(currentImportDir + "/UT229_REESTR"))
                    engine.performAction("IMPORT " + "UT229 REESTR * ".Replace(' ', '\t') +
                                          currentImportDir + "/UT229_REESTR");
                if (Directory.Exists(currentImportDir + "/UT229"))                    
                    engine.performAction("IMPORT " + "UT229 * * ".Replace(' ', '\t') +
                                          currentImportDir + "/UT229");
                
                engine.performAction("IMPORT " + "UCHASTNIK * * ".Replace(' ', '\t') + currentImportDir);
                engine.performAction("IMPORT " + "NALOGALL * * ".Replace(' ', '\t') + currentImportDir);
                engine.performAction("IMPORT " + "ION-REQUEST * * ".Replace(' ', '\t') + currentImportDir);
            }
        }

        protected override void saveSettingsExtra(System.Xml.XmlElement root)
        {
            // The folder is the node text, and the flag, KPP and signer GUID are attributes;
            // loadSettingsExtra reads the same names back.
            var node = XmlUtil.AppendNode(root, "Opis", IsOpisActive ? ImportOpisFolder : "");
            XmlUtil.setAttrValue(node, "IsActive", IsOpisActive.ToString());
            XmlUtil.setAttrValue(node, "PayerKPP", PayerKPP);
            XmlUtil.setAttrValue(node, "SignerRefGuid", SignerRefEntryGuid);            
        }

        protected override void loadSettingsExtra(System.Xml.XmlElement root)
        {
            var node = XmlUtil.getFirstSubnodeByTag(root, "Opis");
            if (node != null)
            {
                ImportOpisFolder = node.InnerText;
                // A missing attribute counts as "false". The comparison ignores case, so the
                // "True" written by bool.ToString is read back correctly.
                IsOpisActive = XmlUtil.getAttrValue(node, "IsActive", "false").Equals("true", StringComparison.OrdinalIgnoreCase);
                PayerKPP = XmlUtil.getAttrValue(node, "PayerKPP");
                SignerRefEntryGuid = XmlUtil.getAttrValue(node, "SignerRefGuid");
            }
        }

        protected override void fillSettingsFormExtra(AutoScriptAllExchangeSettingsForm frm)
        {
            base.fillSettingsFormExtra(frm);
            // The form comes from loadSetttingsForm, so the cast is expected to succeed; any other
            // form type would give null here.
            var customFRM = frm as AutoScriptFNSSettingsForm;
            customFRM.CreateOpisBox.Checked = IsOpisActive;
            customFRM.OpisFolderEdit.Text = ImportOpisFolder;
            customFRM.KPPEdit.Text = PayerKPP;

            // Selects the combo item whose value equals the saved GUID; if none matches, the
            // current selection is left as it is.
            foreach( var item in customFRM.signerComboBox.Items)
            {
                if ((item as TextAndValueItem)?.value == SignerRefEntryGuid)
                {
                    customFRM.signerComboBox.SelectedItem = item as TextAndValueItem;
                    break;
                }
            }
          
        }

        protected override void readSettingsFormExtra(AutoScriptAllExchangeSettingsForm frm)
        {
            base.readSettingsFormExtra(frm);
            var customFRM = frm as AutoScriptFNSSettingsForm;
            IsOpisActive = customFRM.CreateOpisBox.Checked;
            ImportOpisFolder = customFRM.OpisFolderEdit.Text;
            PayerKPP = customFRM.KPPEdit.Text;
            // With no item selected, an empty string is stored instead of null.
            SignerRefEntryGuid = (customFRM.signerComboBox.SelectedItem as TextAndValueItem)?.value ?? "";
        }

        protected override void performExtraActions()
        {
            if (IsOpisActive) // если есть доп. действия, они идут тут
            {
               updateStateLabel("Описи ON_TREBKO");
               performImportOpis();                     
            }
        }
      
        private void performImportOpis()
        {
            DirectoryInfo dir = new DirectoryInfo(ImportOpisFolder);
            SuccessImportOpisDir = Path.Combine(ImportOpisFolder, PROCESSED_DIR); // описи, по которым всё сработало
            // CreateDirectory does nothing if the folder already exists. Processed and Error are
            // created inside the scanned folder, so they appear in dirs but are skipped by the
            // length check.
            Directory.CreateDirectory(SuccessImportOpisDir);
            ErrorImportOpisDir = Path.Combine(ImportOpisFolder, ERROR_DIR); // описи с ошибками, ошибка пишется в error.log
            Directory.CreateDirectory(ErrorImportOpisDir);
            DirectoryInfo[] dirs = dir.GetDirectories();
            foreach (var d in dirs)
            {
                try
                {
                    // The lowercased name is used only for the filters. Folders marked "_tmp" or
                    // "_error" (the latter is added by moveOpisDir's fallback) and names under 20
                    // characters are skipped, e.g. "processed" has 9.
                    var dName = d.Name.ToLower();
                    //мусор какой-то
                    if (dName.Contains("_tmp") || dName.Contains("_error") || dName.Length < 20) continue;
                    //папки имеет смысл перебирать только начиная с GUID-вложения, а дальше по проверке
                    var TrebAttFile = d.Name + ".pdf";                    
                    // Looks up attachments named after the folder in its original case plus
                    // ".pdf", ordered by ATT_ID.
                    var trebAttachs = AGenericDBRecord.getAll<CourierAttachment>("ATT_FILENAME=@param1", "ATT_ID", TrebAttFile);
                    if (trebAttachs.Count == 0)
                    {
                        RennefenLogger.warn("Не нашли требования с вложением " + TrebAttFile);
                        continue;
                    }
                    RennefenLogger.info(string.Format("Нашли требований с именем {0}: {1}", TrebAttFile, trebAttachs.Count));
                    CourierDocument TrebDoc = null;
                    CourierAbonent localOrg = CourierEngine.Instance.LocalOrganization;
                    //ищем передачу, которая обработана
                    foreach (var trebAttach in trebAttachs)
                    {
                        // The first attachment whose document is PROCESSED and has the local
                        // organization as sender or receiver decides TrebDoc; later matches are
                        // ignored.
                        var doc = new CourierDocument();
                        doc.getById(trebAttach.DocId);
                        if (doc.state != "PROCESSED") continue;
                        if (doc.receiverAbnId != localOrg.Id && doc.senderAbnId != localOrg.Id) continue;
                        RennefenLogger.info("Требование " + doc.filename + ", статус " + doc.state + " " + doc.extState);
                        TrebDoc = doc;
                        break;
                    }
                    if (TrebDoc == null)
                    {
                        RennefenLogger.warn("Не нашли требования с подходящим статусом");
                        continue;
                    }
                    // A new filler is made for each folder, so no state set on it carries over
                    // from the previous folder.
                    IOpisAutoFiller opisFiller = (IOpisAutoFiller) example.GetType().GetConstructor(Type.EmptyTypes)
                        .Invoke(null);
                    opisFiller.OpisDir = d.FullName;
                    opisFiller.TrebAttFile = TrebAttFile;
                    opisFiller.TrebDoc = TrebDoc;
                    opisFiller.SignerRefEntryGuid = SignerRefEntryGuid;
                    opisFiller.PayerKPP = PayerKPP;

                    // A null result is turned into an exception, so the catch handles it like any
                    // other failure and moves the folder to Error.
                    var opisDoc = opisFiller.createOpis();
                    if (opisDoc != null)
                    {
                        RennefenLogger.info(string.Format("Создана опись {0}", opisDoc));
                        moveOpisDir(d, SuccessImportOpisDir);
                    }
                    else throw new Exception("Опись не создана, причины ищите в логе обработки");
                }
                catch (Exception e)
                {
                    RennefenLogger.error("Ошибка создания описи ON_OTTREBKO для " + d.Name + e.Message);
                    // error.log is written inside the moved folder, at Error\<name>\error.log, and
                    // holds the message and stack trace.
                    moveOpisDir(d, ErrorImportOpisDir);
                    string logFile = Path.Combine(ErrorImportOpisDir, d.Name, "error.log");
                    File.WriteAllText(logFile, e.Message + "\r\n" + e.StackTrace);
                }
            }
        }

        /// <summary>
        /// If the move fails (for example, the target already exists), the folder is renamed in
        /// place with an "_error" suffix. The scan filter then skips it on later runs. If the
        /// rename also fails, the error is only logged.
        /// </summary>
        private void moveOpisDir(DirectoryInfo d, string newDir)
        {
            try
            {
                Directory.Move(d.FullName, Path.Combine(newDir, d.Name));
                RennefenLogger.info("Каталог описи перенесен в " + newDir);
            }
            catch(Exception)
            {
                RennefenLogger.warn("Не удалось перенести каталог описи (дубликат, недостаток прав?), добавляем суффикс error к текущему имени");
                try
                {
                    Directory.Move(d.FullName, d.FullName + "_error");
                }
                catch
                {
                    RennefenLogger.error("Не смогли переименовать каталог описи");
                }
            }
        }
    }
}
