/*
 * Imports an RSV-1 report from a single header file together with the attachment files the header
 * lists. init sets the version, getFileParsingFilterType selects PFRRSV2014ParsingFilter, and
 * appendExtraFiles turns the header path into the full list of files to attach. That list starts
 * with the header and then adds each listed file, resolved against the header's directory.
 */
using MelveLin.util;
using CourierPluginNalogPFR.standard_plugins.pfr.import;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using MelveLin.GUI;
using System.Xml;

namespace CourierPluginNalogPFR.standard_plugins.pfr
{
    /// <summary>
/// Плагин импорта СВЕДЕНИЙ (РСВ-1) по самой последней редакции
/// </summary>
    [Courier.NET.engine.CourierDocPlugin]
    public class ImportPFRSvedRSV2014Plugin : ImportPfrSvedRSVPlugin
    {
        protected override void init()
        {
            base.init();
            version = "РСВ_2014";
        }

        public override bool isMultiFile()
        {
            return false;
        }

        public override Type getFileParsingFilterType()
        {
            return new PFRRSV2014ParsingFilter().GetType();
        }

        protected override string[] appendExtraFiles(string[] attFileNames)
        {
            string headerFilename = attFileNames[0];
            MelveLin.util.RennefenLogger.info("РСВ-1: " + headerFilename);
            //собираем приложения
            //читаем xml
            XmlDocument document = new XmlDocument();
            // Clearing XmlResolver stops the loader from fetching external DTDs or entities named
            // in the file.
            document.XmlResolver = null;
            document.Load(headerFilename);
            List<string> attFilenames = getAttFilenames(document);
            List<string> resArray = new List<string>();
            resArray.Add(headerFilename);

            List<string> missingFiles = new List<string>();
            string tmpName = "";
            try
            {
                // The trailing separator stops a sibling such as "C:\a\bc" from matching the base
                // "C:\a\b".
                string baseDir = Path.GetFullPath(Path.GetDirectoryName(headerFilename) + "\\");
                foreach (string attfile in attFilenames)
                {
                    tmpName = attfile;
                    string fullpath = Path.GetDirectoryName(headerFilename) + "\\" + attfile;

                    // A name such as "..\x.xml" resolves outside the header's directory and is
                    // refused; the catch below wraps this exception as well.
                    if (!Path.GetFullPath(fullpath).StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new Exception("Приложение " + attfile + " должно находиться в каталоге файла " + headerFilename + "!");
                    }

                    // Missing files are collected rather than reported one at a time, so a single
                    // message names all of them.
                    if (!File.Exists(fullpath))
                    {
                        missingFiles.Add(attfile);
                    }

                    resArray.Add(fullpath);
                    RennefenLogger.info("Добавлено вложение из раздела 2.5: " + fullpath);
                }
            }
            catch (Exception ex)
            {
                // tmpName holds the attachment being processed when the failure occurred.
                throw new Exception("Ошибка в приложении " + tmpName, ex);
            }

            if (missingFiles.Count > 0)
            {
                if (missingFiles.Count == 1)
                {
                    throw new Exception("Описанное в файле приложение " + missingFiles[0] + " не найдено!");
                }
                else
                {
                    throw new Exception("Описанные в файле приложения " + String.Join("\r\n", missingFiles) + " не найдены!");
                }
            }

            return resArray.ToArray();
        }

        /// <summary>
        /// Adds no checks of its own beyond the base class.
        /// </summary>
        protected override void checkAttTypes(Dictionary<string, int> types, string first)
        {
            base.checkAttTypes(types, first);
        }
    }
}
