/*
 * Auto-script plugin for abonents of type "Респондент". Its import step sends two engine IMPORT
 * commands, each with two wildcard fields. Both read from the same import folder or from the
 * abonent's own subfolder.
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
    public class AutoScriptRSPlugin: AutoScriptGenericPlugin
    {
        private const string SETTINGS_FILENAME = "CourierPluginNalogPFR.autoscript.AutoScriptRSPlugin.xml";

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
            abnType = "Респондент";
        }

        protected override AutoScriptAllExchangeSettingsForm loadSetttingsForm()
        {
            return new AutoScriptRSSettingsForm();
        }

        /// <summary>
        /// Example: ImportFolder "c:\Import" with subfolders on and code "123" gives
        /// "c:\Import\123". Unlike the PFR plugin, there are no per-type subfolders, and a missing
        /// folder skips both commands.
        /// </summary>
        protected override void performImport(CourierAbonent abn)
        {
            if (!engine.checkCurrentLicense())
            {
                RennefenLogger.warn("Импорт для абонента " + abn.Name + "(" + abn.CardId + ") по направлению Росстат не запущен (скорее всего, по причине отсутствия лицензии)");
                return;
            }
            string abnfolder = ImportFolder; 
            if (IsImportFromSubfolders)
            {
                abnfolder = abnfolder + "\\" + abn.code;
            }
            if (Directory.Exists(abnfolder))
            {
                string str;
                // Spaces become tabs only in this prefix, giving "IMPORT РОССТАТотчетСтат\t*\t*\t"
                // followed by the folder path unchanged.
                str = "РОССТАТотчетСтат * * ";
                engine.performAction("IMPORT " + str.Replace(' ', '\t') + abnfolder);
                str = "РОССТАТБухСтатОтч * * ";
                engine.performAction("IMPORT " + str.Replace(' ', '\t') + abnfolder);
            }
        }
    }
}
