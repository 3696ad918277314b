/*
 * Handles version 5.02 of the ON_DOCNPNO inventory import. It swaps in the 5.02 header parser and
 * gathers the files the inventory lists (XML, scans, PDFs and their .sgn signatures) from the
 * folder of the source file. Along the way it checks the scan images and counts scans and their
 * bytes. Names that cannot be found pile up in missedFiles and are reported together in one
 * exception, while found names go to attFilesToImport. addOpisAttachments resets and fills the
 * scan counters that addExtraHeaders later writes as headers, so it must run before the headers
 * are built.
 */
using System.Collections.Generic;
using System.Xml;
using MelveLin.GUI;
using MelveLin.mns;
using MelveLin.util;
using Courier.NET.engine;
using Courier.NET.Utils;
using System.IO;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ut229
{
   public class ImportONDOCNPNO502Plugin : ImportONDOCNPNOPlugin
    {

       #region counters of files

       /// <summary>
       /// Number of scan attachments found in the last inventory, and their total size in bytes.
       /// </summary>
       private int scanAttCount = 0;
       private long scanAttTotalSize = 0;

       #endregion

       protected override void init()
       {
           base.init();
           //#5.02#
           version = "5.02";

       } // init

       //#5.02#
       protected override void createXMLHeaderReader(string filename)
       {
           // "XDesc" is passed as the element name the parser reads the header from.
           hr = new ONDOCNPNO502Parser("XDesc");
       } // createXMLHeaderReader

       /// <summary>
       /// Looks up each listed signature with the .sgn extension. Empty names are skipped, missing
       /// ones go to missedFiles, and found ones are queued for import.
       /// </summary>
       protected void addAndCheckSignatures(string dir, List<string> signFiles)
       {
           foreach (var sgnFileName in signFiles)
           {
               if (string.IsNullOrEmpty(sgnFileName)) 
                   continue;

               //найдем подпись
               //предположим, что расширение у подписи .sgn
               string s2t = findFileByName(dir, sgnFileName, new string[] { "sgn" });
               if (s2t == null)
                   missedFiles.Add(sgnFileName);
               else
                   attFilesToImport.Add(s2t);
           } // foreach
       } // addAndCheckSignatures

       // Добавляет attachments, перечисленные в описи, на найденное в папке
       protected override void addOpisAttachments()
       {
           // This relies on createXMLHeaderReader having set hr to an ONDOCNPNO502Parser. Any
           // other reader gives null here, and the first use below would then fail.
           ONDOCNPNO502Parser opis = (hr as ONDOCNPNO502Parser); //#5.02#

           // Attachments are searched only in the folder of the file being imported.
           string dir = Path.GetDirectoryName(originalFileName);

           // проверка на наличие хоть одного вложения
           if ((opis.attScanNames.Count == 0) && (opis.attXMLNames.Count == 0) && (opis.attPDFNames.Count == 0))
               throw new RegularExceptionWithMessage("Опись не содержит ни одного документа!", "WARN");
           //проверим качество сканов
           List < string > filePaths = new List<string>();

           // обнуляем счётчики сканов
           scanAttCount = 0;
           // Reset on every call, so the headers count only this inventory's scans.
           scanAttTotalSize = 0;
           

           #region XML

           // An XML entry may also be matched by a PDF file of the same name.
           foreach (var attFileName in opis.attXMLNames)
           {
               string name2attach = findFileByName(dir, attFileName, new string[] { "xml", "pdf" });
               // `name2attach==null` - значит не найден
               if (name2attach == null)
                   missedFiles.Add(attFileName);
               else
                   attFilesToImport.Add(name2attach);
           } // foreach
           // signatures
           addAndCheckSignatures(dir, opis.attSignNames);

           #endregion

           #region Scans

           foreach (var attFileName in opis.attScanNames)
           {
               string name2attach = findFileByName(dir, attFileName,
                   new string[] { "jpg", "tif", "tiff", "jpeg", "pdf", "png" });
               // `name2attach==null` - значит не найден
               if (name2attach == null)
                   missedFiles.Add(attFileName);
               else
               {
                   // The full path is kept for the image check, while attFilesToImport gets only
                   // the found name.
                   filePaths.Add(dir + "/" + name2attach); //сохраним пути для проверки файлов

                   //это скан - тут подсчитываем количество файлов и объём в байтах
                   scanAttCount++;
                   FileInfo fi = new FileInfo(dir + "/" + name2attach);
                   // For example, two scans of 100000 and 250000 bytes leave scanAttCount at 2 and
                   // scanAttTotalSize at 350000.
                   scanAttTotalSize += fi.Length;
                   attFilesToImport.Add(name2attach);
               } // если нашли файл
           } // foreach

             //проверим найденные сканы
           Dictionary<string, string> badFiles = ImageChecker.checkImagesPack(filePaths);
           // If any scan fails the check, the user chooses whether to go on. Declining aborts the
           // import with an exception.
           if (badFiles.Count > 0)
           {
               if (!CourierEngine.Instance.getGUI().showWarningDlg("Некоторые файлы отсканированных документов не прошли проверку на соответствие требованиям ФНС:\r\n" +
                       ImageChecker.dictionaryToString(badFiles) + " Все равно выполнить импорт файлов?", "Найдены некорректные сканы документов!"))
                       throw new RegularExceptionWithMessage("Импорт файла был отменен!", "WARN");
           }

           // attached signatures
           addAndCheckSignatures(dir, opis.attScanSignNames);

           #endregion

           #region PDF
           // PDF entries match only files with the .pdf extension.
           foreach (var attFileName in opis.attPDFNames)
           {
               string name2attach = findFileByName(dir, attFileName, new string[] { "pdf" });
               // `name2attach==null` - значит не найден
               if (name2attach == null)
                   missedFiles.Add(attFileName);
               else
               {
                   attFilesToImport.Add(name2attach);
               }
           } // foreach
           // signatures
           addAndCheckSignatures(dir, opis.attPDFSignNames);

           #endregion

           // проверим список отсутствующих файлов
           if (missedFiles.Count != 0)
           {
               missedFiles.ForEach(n => TextUtils.truncateFileName(n, 32)); // #4.02.005# - не усекаем - показываем полные имена!
               // Missing files from all categories are listed together, one per line, so the user
               // sees every gap at once. This check comes after the scan dialog, so that dialog
               // may already have been shown.
               throw new RegularExceptionWithMessage("Не обнаружены перечисленные в описи файлы вложения " + string.Join("\n", missedFiles.ToArray()), "WARN");
           } // if


           //подтвердим перечень присоединенных файлов
           string verboseAttachments = verboseAndCheckAttachmentsList();
           // The list is shown only when every listed file was found.
           GenericArmGUI.getInstance().showMessage(
               "Найдены в соответствии с описью и будут приложены следующие файлы:\r\n" + verboseAttachments);

       } // addOpisAttachments

       #region Extra headers

       protected override XmlDocument addExtraHeaders(XmlDocument xml)
       {
           base.addExtraHeaders(xml);
           // тут добавляем стандартное для вложения - это только сканы без xml-ей и сопутствующих
           XmlNode n = document.getDocumentXmlNode(xml);

           // Only scans are counted here. XML, PDF and signature files do not add to these values.
           // For example, 350000 bytes gives "350000" in the byte header and a readable size from
           // verboseFileSize in the next.
           document.addXmlDocHeader(n, "ВсегоСканДок", scanAttCount.ToString(), true);
           document.addXmlDocHeader(n, "ВсегоСканДокБайт", scanAttTotalSize.ToString(), true);
           document.addXmlDocHeader(n, "ВсегоСканДокРазмер", TextUtils.verboseFileSize(scanAttTotalSize), true);

           return xml;
       }

       #endregion

    } // ImportONDOCNPNO502Plugin
}
