/*
 * Builds the outgoing confirmation package for a tax-office letter. prepareContainer zips the
 * confirmation's main file with each of its signatures at compression level 9. Signatures on the
 * main file are named after that file, and signatures on attachments are named after the
 * attachment's GUID. The tax type reported is the plugin's code.
 */
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using MelveLin.GUI;
using MelveLin.mns;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using Courier.NET.standard_plugins.nalog_old;

namespace CourierPluginNalogPFR.standard_plugins.nalog_old
{
    [CourierDocPluginAttribute]
    public class OldNalogNOLetterConfirmExchangePlugin : OldNalogNPConfirmExchangePlugin
    {
        protected override void init()
        {
            docType = DOCTYPE_NALOG_CONFIRMATION;
            code = "ПОДТВЕРЖДЕНИЕСООБЩЕНИЯ";
            signSuffix = ".nlp.sgn";
        }


        protected override byte[] prepareContainer() {
            CourierDocument doc = (CourierDocument)getDocument(); //xml incoming 

            //создаем список файлов
            List <MemoryFile> files = new List <MemoryFile>();
            // The main file goes first in the archive, under its own name.
            byte[] content = fileStore.readFile(doc.Id, mainDocFileName, true);
            files.Add(new MemoryFile(mainDocFileName, content));
            RennefenLogger.info("Добавлен файл " + mainDocFileName);
            List<CourierSignature> signs = doc.getSignatures(false, true);
            // j numbers the main-file signatures from 1; for a main file M with suffix .nlp.sgn,
            // they become M.nlp.sgn1, M.nlp.sgn2, and so on.
            int j = 1;
            foreach (CourierSignature sign in signs) {
                if (!sign.AttId.HasValue) {
                    files.Add(new MemoryFile(mainDocFileName + signSuffix + j, sign.File));
                    RennefenLogger.info("Добавлена ЭП " + mainDocFileName + signSuffix + j);
                    j++;}
                else {
                    // A signature tied to an attachment is named by the largest ATT_GUID stored
                    // for its ATT_ID, followed by the suffix and a fixed 1.
                    string attGUID = DBHelper.executeScalar<string>("SELECT MAX(ATT_GUID) FROM DOC_ATTACHMENTS WHERE ATT_ID=@param1", sign.AttId);
                    files.Add(new MemoryFile(attGUID + signSuffix + 1, sign.File));
                    RennefenLogger.info("Добавлена ЭП вложения " + attGUID  + signSuffix +  1);                    
                }
            }
            return ZipUtils.zipToMemory(files, 9);
        }

        protected override string getTaxType() {
            return code;
        }
    }
}
