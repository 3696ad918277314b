/*
 * Moves exchange documents between the courier database and shared folders on disk.
 * initExchangeEngine reads the in and out folder paths from settings and must run before the other
 * methods, which depend on those two fields. receiveMail picks up files addressed to the local
 * organization, registers each one as an incoming document, stores its bytes in the file store and
 * deletes the source file. transferOutcomingDocuments reads each outgoing document's attachment
 * from the file store, writes it under a sender and recipient folder tree, and marks the document
 * as sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using MelveLin.engine;
using Courier.NET.engine;
using MelveLin.util;
using MelveLin.GUI;
using Courier.NET.DB;
using System.IO;
using System.Data.SqlClient;

namespace Courier.NET.standard_actions
{
    /// <summary>
    /// Стандартная процедура файлового обмена
    /// для определенного абонента
    /// </summary>
    [PluginAttribute]
    public class StandardFileExchangeAction : StandardExchangeAction
    {
        protected const String DOCFLOW_FNS   = "FNS";
        protected const String DOCFLOW_PF    = "PF";
        protected const string DOCFLOW_ROSSTAT = "STAT";

        /// <summary>
        /// Both folders stay empty until initExchangeEngine sets them; they always end with a
        /// backslash after that.
        /// </summary>
        protected string outFolder = "";
        protected string inFolder = "";

        public StandardFileExchangeAction()
        {
        }

        protected override bool receiveMail()
        {
            // сканируем входной каталог, каждый файл должен быть вида fromabn_toabn_guid.zip

            if (!Directory.Exists(inFolder))
            {
                ((GenericArmGUI)engine.getGUI()).showWarningDlg("Каталог входящих сообщений "
                        + inFolder + " не найден!");
                return false;
            }
            // Layout expected is inFolder\<any subfolder>\<local organization code>\ files; the
            // second search pattern holds no wildcard, so only a folder named exactly by the code
            // matches.
            foreach (string drive in Directory.GetDirectories(inFolder))
            {
                foreach (string companydir in Directory.GetDirectories(drive, engine.LocalOrganization.code))
                {
                    string[] files = Directory.GetFiles(companydir
                            , "*" + engine.LocalOrganization.code + "*.*");
                    int length = files.Length;
                    for (int i = 0; i < length; i++)
                    {
                        // Percent is computed before the file is handled, e.g. the third of four
                        // files (i=2) reports 100*2/4 = 50.
                        updateCurrentState("Получение сообщения " + (i + 1) + " из " + length,
                                0, (100 * i / length));

                        string filename = Path.GetFileName(files[i]);
                        string[] filenameparts = filename.Split("_".ToCharArray());
                        // Names with fewer than three underscore-separated parts are skipped and
                        // left in place.
                        if (filenameparts.Length < 3)
                        {
                            writeToLog("Имя файла " + filename + " не является корректным",
                                    "messagebox_warning");
                            continue;
                        }
                        byte[] data = File.ReadAllBytes(files[i]);
                        // Files whose sender cannot be resolved are also left on disk, so they are
                        // retried on the next run.
                        CourierAbonent sender = getRemoteAbonentByFilename(filenameparts);
                        if (sender == null)
                        {
                            writeToLog("Не найден абонент-отправитель по имени файла " + filename,
                                    "messagebox_warning");
                            continue;
                        }
                        String guid = TextUtils.getGUIDNoDashes();
                        CourierDocument incomingDoc = initIncomingDocument(sender, guid);
                        incomingDoc.isIncoming = true;
                        // The document is inserted first, and the attachment is then stored under
                        // its Id with the document's filename plus ".zip".
                        incomingDoc.insert();

                        ICourierFilestore fileStore = CourierEngine.Instance.getFileStore();
                        fileStore.writeFile(incomingDoc.Id, incomingDoc.filename + ".zip", data);

                        // The source file is deleted only after the store write returns, so a
                        // failure there keeps the file for another attempt.
                        File.Delete(files[i]);

                        writeToLog("Загружено сообщение " + incomingDoc.filename);
                    }
                }
            }

            return true;
        }

        protected virtual CourierAbonent getRemoteAbonentByFilename(String[] nameparts)
        {
            // Only the first name part is used as the sender code.
            return getRemoteAbonentForCode(nameparts[0]);
        }

        protected virtual CourierAbonent getRemoteAbonentForCode(String code)
        {
            // Single quotes are removed from the code before it goes into the filter text; the
            // first matching abonent is returned, or null when none matches.
            List<CourierAbonent> result = CourierAbonent.getAll<CourierAbonent>(
                    "ABN_CODE='" + code.Replace("'", "") + "'", "");
            return (result.Count > 0 ? result[0] : null);
        }

        protected virtual string getOutcomingFileName(CourierDocument doc)
        {
            CourierAbonent recipient = doc.getRecipient();
            // E.g. organization email ORG, recipient code R1 and GUID G1 give "FNS_ORG_R1_G1.zip".
            return "FNS_" + engine.LocalOrganization.email + "_" + recipient.code
                    + "_" + doc.GUID + ".zip";
        }

        protected override bool initExchangeEngine()
        {
            XmlNodeList nodesettings =
                    engine.Settings.SelectNodes("Settings/FileExchange");
            XmlNode settings = null;
            try
            {
                // Indexing an empty node list gives null, so a missing
                // Settings/FileExchange section is turned into a message and false.
                settings = nodesettings[0];
                if (settings == null) throw new Exception();
            }
            catch (Exception)
            {
                ((GenericArmGUI)engine.getGUI()).showMessage("Отсутствуют настройки файлового обмена!");
                return false;
            }

            outFolder = XmlUtil.getAttrValue(settings, "OutFolder", "c:\\OutFolder\\");
            // Forward slashes become backslashes and a trailing backslash is added, so "d:/out"
            // becomes "d:\out\".
            outFolder = outFolder.Replace("/", "\\");
            if (!outFolder.EndsWith("\\")) outFolder += "\\";
            
            inFolder = XmlUtil.getAttrValue(settings, "InFolder", "c:\\InFolder\\");
            inFolder = inFolder.Replace("/", "\\");
            if (!inFolder.EndsWith("\\")) inFolder += "\\";
           
            return true;
        }

        protected override bool transferOutcomingDocuments(List<CourierDocument> docsToSend)
        {
            // Errors creating the root folder are swallowed; a real problem then surfaces at the
            // CreateDirectory calls below.
            try { 
                if (!Directory.Exists(outFolder))
                    Directory.CreateDirectory(outFolder);
            }
            catch {}

            for (int i = 0; i < docsToSend.Count; i++)
            {
                updateCurrentState("Отправка сообщения " + (i + 1) + " из " + docsToSend.Count, 0, (100 * i / docsToSend.Count));
                CourierDocument doc = docsToSend[i];
                // Each file lands in outFolder\<sender code>\<recipient code>\.
                string driveFolder = Path.Combine(outFolder, doc.getSender().code);
                if (!Directory.Exists(driveFolder))
                    Directory.CreateDirectory(driveFolder);
                string driverFolder = Path.Combine(driveFolder, doc.getRecipient().code);
                if (!Directory.Exists(driverFolder))
                    Directory.CreateDirectory(driverFolder);
                string filename = getOutcomingFileName(doc);
                ICourierFilestore fileStore = CourierEngine.Instance.getFileStore();
                byte[] data = fileStore.readFile(doc.Id, doc.filename + ".zip", true);
                // An empty attachment throws and stops the whole batch; documents before it are
                // already marked SENT, later ones are left untouched.
                if (data.Length == 0)
                    throw new Exception("Попытка отправки пустого вложения!");
                File.WriteAllBytes(Path.Combine(driverFolder, filename), data);
                // The state changes only after the file has been written, so a failed write leaves
                // the document unsent.
                doc.updateDocStateWithDate("SENT", "DOC_TRANSFER_DATE");
            }
            return true;
        }
    }
}
