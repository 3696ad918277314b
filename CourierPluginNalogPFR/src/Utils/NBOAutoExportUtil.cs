/*
 * Writes an abonent's documents to disk, either one at a time or as a catch-up pass over earlier
 * failures. autoExportDocument applies the settings gates, builds an output folder from a mask,
 * and writes the main file and its exportable attachments. On any exception it records the message
 * in the NBOExportError header. autoExportPendingDocs selects documents that carry that header,
 * asks the user, and re-runs the export for each one, counting the successes.
 */
using Courier.NET;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using MelveLin.transport;
using CourierPluginNalogPFR.standard_plugins.nalog534;
using MelveLin.GUI;
using MelveLin.util;
using System;
using System.IO;
using System.Collections.Generic;

namespace CourierPluginNalogPFR.Utils {
    public static class NBOAutoExportUtil {

        public static int autoExportPendingDocs(CourierAbonent abn) {
            // Matches documents where the abonent is sender or recipient and NBOExportError is
            // non-empty. @param1 is bound once to abn.Id and is used for both sides.
            List<CourierDocument> pendingDocs = CourierDocument.select<CourierDocument>("SELECT * FROM DOCS D INNER JOIN DOC_HEADERS DH ON D.DOC_ID=DH.HEADER_DOC_ID\r\nWHERE (D.DOC_SENDER_ABN_ID=@param1 OR D.DOC_RECIPIENT_ABN_ID=@param1) AND \r\nDH.HEADER_NAME='NBOExportError' AND DH.HEADER_VALUE<>'' ORDER BY DOC_ID", abn.Id);
            // A null or empty list returns 0 without asking, and so does a No answer.
            if(pendingDocs?.Count > 0) {
                if(CourierGUI.Instance.showWarningDlgYesNo($"Имеются не экспортированные документы ({pendingDocs.Count}шт).\r\nЭкспортировать их прямо сейчас?", null)) {
                    int docsExportedCnt = 0;
                    foreach(var doc in pendingDocs) {
                        string lastExportedFile = autoExportDocument(abn, doc);
                        // Only calls that return a path are counted. A document skipped by
                        // settings returns an empty string, keeps its header and is offered again
                        // next time.
                        if(!string.IsNullOrEmpty(lastExportedFile)) docsExportedCnt++;
                    }
                    return docsExportedCnt;
                } 
            }
            return 0;
        }

        public static string autoExportDocument(CourierAbonent abn, CourierDocument doc) {
            try {
                CourierEngine engine = CourierEngine.Instance;
                if(!CourierEngine.CorporateMode) return "";
                bool saveDocs = doc.isIncoming ? engine.getBoolSetting("NBOAutoSave", "SaveIncoming", false) : engine.getBoolSetting("NBOAutoSave", "SaveOutcoming", false);
                if(!saveDocs) return "";
                string containerName = doc.getHeader("MailAttachmentName");
                string doTypeCode = "";
                if(string.IsNullOrEmpty(containerName)) {
                    if(doc.isIncoming) {
                        if(doc.docType == "NALOG534IN") {
                            // When there is no container name, only incoming NALOG534IN documents
                            // get a type code: the first two characters of Code. A shorter Code
                            // throws and is recorded as an export error.
                            doTypeCode = doc.Code.Substring(0, 2);
                        }
                    }
                    if(doTypeCode == "") {
                        RennefenLogger.warn("Не обнаружили имя контейнера, не можем определить тип ДО, пропускаем автовыгрузку...");
                        return "";
                    }
                } else {
                    Filename534Parser fp = new Filename534Parser(containerName);
                    doTypeCode = fp.ExchangeTypeCode;
                }
                // Each exchange type must be switched on by its own setting, named DO_ plus the
                // type code.
                saveDocs = engine.getBoolSetting("NBOAutoSave", "DO_" + doTypeCode, false);
                if(!saveDocs) return "";
                string rootPath = engine.getSetting("NBOAutoSave", "Dir", "AutoSave");
                string subPath = engine.getSetting("NBOAutoSave", "SubDirMask", "");
                // Placeholders are replaced with plain text. For example, the mask
                // ${Direction}/${ExchTypeCode} with type code AB on an incoming document gives
                // Inbox/AB, and a missing transfer date falls back to the current date.
                subPath = subPath.Replace("${INN}", abn.code).Replace("${Date}", (doc.transferDate ?? DateTime.Now).ToString("yyyy-MM-dd")).Replace("${ExchTypeCode}", doTypeCode).Replace("${MainFileName}", Path.GetFileNameWithoutExtension(doc.filename)).Replace("${Direction}", doc.isIncoming ? "Inbox" : "Outbox");
                // If the substituted mask is an absolute path, Path.Combine returns it unchanged
                // and the root folder is ignored.
                rootPath = Path.Combine(rootPath, subPath);
                Directory.CreateDirectory(rootPath);
                string outFile = combineInsideDir(rootPath, doc.filename);
                RennefenLogger.info("Автовыгрузка основного документа в файл " + outFile);
                // An existing file with the same name is overwritten.
                File.WriteAllBytes(outFile, doc.getFile());
                List<CourierAttachment> attachments = doc.getAttachments();
                foreach(var att in attachments) {
                    if(!isAttachmentExportable(att)) continue;
                    string outFileAtt = combineInsideDir(rootPath, att.FileName);
                    RennefenLogger.info("Автовыгрузка вложения в файл " + outFileAtt);
                    File.WriteAllBytes(outFileAtt, att.getFile());
                }
                // Removing the header on success is what takes the document out of the next
                // pending query.
                doc.removeHeader("NBOExportError");
                return outFile;
            } catch(Exception ex) {
                // The exception message becomes the header value, so the next pending-export query
                // finds this document again.
                doc.setHeader("NBOExportError", ex.Message);
                CourierGUI.Instance.showErrorMessage("Ошибка выгрузки документа при обмене. Документ будет экспортирован при следующем обмене сообщениями.", ex);
                return "";
            }
        }

        private static string combineInsideDir(string dir, string fileName) {
            string combined = Path.Combine(dir, fileName);
            // The trailing separator stops a sibling folder from passing the prefix check. For
            // example, with C:\Out, the path C:\Output\x.xml does not start with C:\Out\ and is
            // rejected.
            string fullDir = Path.GetFullPath(dir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullFile = Path.GetFullPath(combined);
            if(!fullFile.StartsWith(fullDir, StringComparison.OrdinalIgnoreCase))
                throw new IOException("Имя файла указывает за пределы папки выгрузки: " + fileName);
            return combined;
        }

        private static bool isAttachmentExportable(CourierAttachment att) {
            return att.attDocType != "описание";
        }
    }

}
