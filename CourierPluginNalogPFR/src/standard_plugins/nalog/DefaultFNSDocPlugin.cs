/*
 * Adds NorraVel export and corporate-mode auto-export to tax-office document plugins. The public
 * exportToNorraVel writes the main document and then each attachment into the NorraVel output
 * folder under derived names, and records a history item for each file written. After that it can
 * trigger an extra transfer to a remote directory. It keeps track of the current stage so that an
 * error message says which step failed. The base class exports nothing; subclasses enable export
 * through isExportableForNorravel and supply a document-type prefix through getNorraVelDocType.
 */
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using Courier.NET.Utils;
using CourierPluginNalogPFR.standard_actions;
using CourierPluginNalogPFR.Utils;
using ICSharpCode.SharpZipLib.Checksums;
using System;
using System.IO;

namespace CourierPluginNalogPFR.standard_plugins.nalog
{
    public class DefaultFNSDocPlugin : DefaultDocumentPlugin
    {
        /// <summary>
        /// Marker passed as the docType of the main document, so getNorraVelDocType can tell it
        /// apart from attachments, which get this.docType.
        /// </summary>
        public const string NORRAVEL_MAIN = "#MAIN";
        public bool exportToNorraVel()
        {
            // Without an exportable plugin or a configured output folder, the method returns false
            // before anything is written.
            if (!this.isExportableForNorravel())
            {
                return false;
            }
            string expDir = ExportToNorravelPlugin.getNorravelOutDir();

            string errorStage = "инициализация экспорта";
            if (string.IsNullOrEmpty(expDir))
            {
                return false;
            }
            try
            {
                errorStage = "создание каталога";
                if (!Directory.Exists(expDir)) Directory.CreateDirectory(expDir);

                errorStage = "получение содержимого основного документа";
                byte[] content = document.getDocContent();

                errorStage = "экспорт основного документа";
                string outFilename;
                // A false result here only means no prefix rule matched; no history item is added
                // and the loop continues.
                if (this.exportToNorraVel(expDir, document.filename, content, NORRAVEL_MAIN, out outFilename))
                {
                    document.addDocHistoryItem("INFO", "EXPORT", "Выгружен для Роснефти " + document.filename + " как " + outFilename);
                }

                foreach (CourierAttachment att in document.getAttachments())
                {
                    errorStage = "экспорт вложения "+att.FileName;
                    if (this.exportToNorraVel(expDir, att.FileName, att.getFile(), this.docType, out outFilename))
                    {
                        document.addDocHistoryItem("INFO", "EXPORT", "Выгружено вложение для Роснефти " + att.FileName + " как " + outFilename);
                    }
                }

                // The extra transfer runs once, after every local file has been written.
                if (ExportToNorravelPlugin.isExtraTransferNeeded()) ExportToNorravelPlugin.exportToNorravelRemoteDir();
            }
            catch (Exception ex)
            {
                CourierGUI.Instance.showErrorMessage("Ошибка экспорта файла " + document.filename + " в ИС Роснефть (стадия: "+errorStage+")", ex);
                return false;
            }
            // Returns true even when no file matched a prefix rule and nothing was written.
            return true;
        }

        protected override bool performProcessAgain()
        {
            bool result = base.performProcessAgain();

            // Auto-export runs only after a successful reprocess and only in corporate mode.
            if (result && CourierEngine.CorporateMode)
            {
                NBOAutoExportUtil.autoExportDocument(CourierEngine.Instance.LocalOrganization, this.document);
            }

            return result;
        }

        protected bool exportToNorraVel(string outDir, string filename, byte[] content, string docType, out string exportFileName)
        {
            exportFileName = "";

            // An empty prefix is how subclasses say "do not export this file".
            string exportDocType = this.getNorraVelDocType(filename, docType);
            if (string.IsNullOrEmpty(exportDocType))
            {
                //ничего не делаем.
                RennefenLogger.infoDevMode("Для данного документа не нашли правило выгрузки для Роснефти (префикс), не выгружаем!");
                return false;
            }

            //Контрольное суммирование – использовать алгоритм контрольного суммирования без выделения кодовых
            //групп, например CRC32.
            Crc32 ischecksum = new Crc32();
            ischecksum.Update(content);
            // The CRC32 value is formatted as eight uppercase hex digits, so 0x1A2B becomes
            // "00001A2B".
            string checksumAsObjId = ischecksum.Value.ToString("X8");

            //global GUID Сообщения.
            CourierDocument clonedMain = CourierDocument.getById<CourierDocument>(document.relatedOriginalDocId.Value);

            //Имя формируется из даты и времени получения файла и GUID исходного файла: 2006-11-15_08-59-23_«GUID
            //исходного файла».
            exportFileName = document.createDate.Value.ToString("yyyy-MM-dd_HH-mm-ss") + exportDocType
                + clonedMain.GUID + "_" + checksumAsObjId + Path.GetExtension(filename);

            // A file with the same name in outDir is overwritten.
            File.WriteAllBytes(Path.Combine(outDir, exportFileName), content);

            return true;
        }

        /// <summary>
        /// Default for plugins without NorraVel export; subclasses return true to enable it.
        /// </summary>
        public virtual bool isExportableForNorravel()
        {
            return false;
        }

        /// <summary>
        /// An empty result skips the file; subclasses map the main marker and attachment types to
        /// prefixes.
        /// </summary>
        protected virtual string getNorraVelDocType(string filename, string docType)
        {
            return "";
        }
    }
}
