/*
 * Auto-script plugin for abonents of type "Страхователь". It keeps its own XML settings file and
 * uses the plain PFR settings dialog. Its import step runs one engine IMPORT command for each
 * listed document type, each reading from its own subfolder.
 */
using Courier.NET.DB;
using Courier.NET.engine;
using System.IO;
using System.Collections.Generic;
using System;
using MelveLin.util;
using MelveLin.GUI;
using MelveLin.engine;
using Courier.NET.GUI;

namespace CourierPluginNalogPFR.autoscript
{
    [Plugin]
    public class AutoScriptPFRPlugin: AutoScriptGenericPlugin
    {
        private const string SETTINGS_FILENAME = "CourierPluginNalogPFR.autoscript.AutoScriptPFRPlugin.xml";

        protected override string getSettingsFileName()
        {
            return SETTINGS_FILENAME;
        }

        protected override void init()
        {
            base.init();
            selTypesS = new List<string>() { "CURRENT", "ALL", "ALL_CHECKED" };
            selTypes = new List<SelectedAbnsType>() { SelectedAbnsType.CURRENT, SelectedAbnsType.ALL, SelectedAbnsType.ALL_CHECKED };
            selTypesText = new List<string>() { "Текущая организация", "Все абоненты", "Все помеченные для обмена" };
            // Narrows the SQL and type filters in the base class to this abonent type.
            abnType = "Страхователь";
        }

        protected override AutoScriptAllExchangeSettingsForm loadSetttingsForm()
        {
            return new AutoScriptPFRSettingsForm();
        }

        /// <summary>
        /// The path is ImportFolder, optionally followed by the abonent code. Example: "c:\Import"
        /// with code "123" gives "c:\Import\123", and then "c:\Import\123\СЗВ-М" for the first
        /// type. A missing folder means nothing is imported. СПВ-1 is read from the "СПВ"
        /// subfolder; every other type is read from a subfolder named after itself.
        /// </summary>
        protected override void performImport(CourierAbonent abn)
        {
            if (!engine.checkCurrentLicense())
            {
                RennefenLogger.warn("Импорт для абонента " + abn.Name + "(" + abn.CardId + ") по направлению СФР не запущен (скорее всего, по причине отсутствия лицензии)");
                return;
            }
            string abnfolder = ImportFolder;
            if (IsImportFromSubfolders)
            {
                abnfolder = abnfolder + "\\" + abn.code;
            }            
            if (Directory.Exists(abnfolder))
            {
                performImport(abnfolder, "СЗВ-М");
                performImport(abnfolder, "СЗВ-КОРР");
                performImport(abnfolder, "СЗВ-ИСХ");
                performImport(abnfolder, "СПВ-1", "СПВ");
                performImport(abnfolder, "СЗВ-К");
                performImport(abnfolder, "ДСВ-1");
                performImport(abnfolder, "ДСВ-3");
                performImport(abnfolder, "СЗВ-СТАЖ");
                performImport(abnfolder, "ОДВ-1");
                performImport(abnfolder, "СЗВ-ТД");
            }
        }

        /// <summary>
        /// The license is checked again for each document type. Only the fixed prefix has its
        /// spaces turned into tabs, so spaces in the folder path survive. Example: "IMPORT
        /// СведенияПФР\tсведения\tСЗВ-М\tc:\Import\123\СЗВ-М".
        /// </summary>
        protected void performImport(string folder, string docType, string subfolder="")
        {
            if (!engine.checkCurrentLicense())
            {
                RennefenLogger.warn("Импорт не запущен (скорее всего, по причине отсутствия лицензии)");
                return;
            }
            if (string.IsNullOrEmpty(subfolder)) subfolder = docType;
            string abnfolder = folder + "\\" + subfolder;
            if (Directory.Exists(abnfolder))
            {
                
                var str = "СведенияПФР сведения " + docType + " ";
                engine.performAction("IMPORT " + str.Replace(' ', '\t') + abnfolder);
            }
        }
    }
}
