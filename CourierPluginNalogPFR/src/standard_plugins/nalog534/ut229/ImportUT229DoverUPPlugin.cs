/*
 * Imports a power-of-attorney XML file together with a detached signature of the principal, which
 * must sit beside it as "<base>_SGN_*.sgn" or is created on request with a certificate the user
 * picks. checkImportAvailability finds or creates that signature and stores its path in
 * signFileName. It then verifies the signature against the file and compares the certificate
 * owner's name with hr.SignerFIO. importExtraFiles later attaches the same path, so it must run
 * after that check. hr is the UT229DovelParser built in createXMLHeaderReader, and
 * checkDovFileExtra compares names between the parsed document and the original file, asking the
 * user whether to go on when they differ.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;
using System.Xml;
using Courier.NET.DB;
using Courier.NET.Utils;
using Courier.NET.engine;
using Courier.NET.GUI;
using MelveLin.GUI;
using MelveLin.util;
using MelveLin.mns;
using static CourierPluginNalogPFR.standard_plugins.nalog534.Documents.FZ229.FZ229InfSoobDoc;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ut229
{
    ///<summary>
    ///Класс описывает механизм подготовки данных для импорта документов передачи данных для налоговых органов
    ///(ИНИЦИАТИВА ИЗ ПФР)
    ///</summary>
    public class ImportUT229DoverUPPlugin : ImportUT229Plugin534
    {
        /// <summary>
        /// Full path of the principal's signature file, or empty when none was found and none was
        /// created. It is set only in checkImportAvailability and read by checkPrincipalSignature
        /// and importExtraFiles.
        /// </summary>
        private string signFileName;

        protected override void init()
        {
            base.init();
            docType = "UT229";
            code = "1110310";
            // The mask accepts ON_DOVEL_, then two four-digit groups, then either 12 digits or 14
            // digits plus two letters or digits plus three digits, then eight digits, then a 1–36
            // character tail and .xml; e.g. ON_DOVEL_1234_5678_123456789012_12345678_a1.xml
            // matches.
            filemask = @"^ON_DOVEL_\d{4}_\d{4}_(\d{12}|\d{14}[0-9A-Z]{2}\d{3})_\d{8}_[0-9_\-A-Za-z]{1,36}\.xml$";
        }

        public override String getFileDialogFilter()
        {
            // The dialog pattern lists only files whose name contains the local organization code
            // after the ON_DOVEL_ prefix.
            return "XML-файлы доверенности, подтверждающей полномочия представителя налогоплательщика|ON_DOVEL_*_" + engine.LocalOrganization.code + "*.xml";
        }

        public override Type getFileParsingFilterType()
        {
            DefaultFileParsingFilter dpfp = new UT229DovElParsingFilterPlugin();
            return dpfp.GetType();
        }

        /// <summary>
        /// Builds a name such as "&lt;base&gt;_SGN_&lt;guid&gt;.sgn". The fixed "_SGN_" part and
        /// the .sgn extension match the mask in getSignFileName, so a generated signature is found
        /// again on the next import. The GUID keeps repeated generations from overwriting each
        /// other.
        /// </summary>
        private string generateSignFileName()
        {
            return Path.GetFileNameWithoutExtension(originalFileName) + "_SGN_" + Guid.NewGuid().ToString() + ".sgn";
        }

        /// <summary>
        /// Searches only the folder of the imported file for "&lt;base&gt;_SGN_*.sgn". Returns an
        /// empty string when nothing matches; when several match, it warns and returns the first
        /// entry of the directory listing.
        /// </summary>
        private string getSignFileName()
        {
            string mask = Path.GetFileNameWithoutExtension(originalFileName) + "_SGN_*.sgn";
            DirectoryInfo di = new DirectoryInfo(Path.GetDirectoryName(originalFileName));
            FileInfo[] fis = di.GetFiles(mask);
            if (fis.Length == 0) return ""; else
            {
                if (fis.Length > 1)
                {
                    Courier.NET.GUI.CourierGUI.Instance.showWarningMessage("Найдено более одного файла ЭП для доверенности. Будет взят первый из найденных.\r\nЕсли Вы хотите выбрать конкретную ЭП - оставьте в каталоге только её.");
                }
                return fis[0].FullName;
            }
        }

        protected override void checkImportAvailability()
        {
            base.checkImportAvailability();
            signFileName = getSignFileName();
            // If the user declines the prompt, signFileName stays empty, so the existence check
            // below throws and the import stops.
            if (string.IsNullOrEmpty(signFileName) || (!File.Exists(signFileName)))
            {
                if (Courier.NET.GUI.CourierGUI.Instance.showWarningDlgYesNo("Не обнаружен файл ЭП доверителя (плательщика).\r\nСформировать сейчас?"))
                {
                    signFileName = Path.Combine(Path.GetDirectoryName(originalFileName), generateSignFileName());
                    File.WriteAllBytes(signFileName, generateSgn(originalFileName));
                }
            }
            if (!File.Exists(signFileName))
            {
                throw new Exception("Не обнаружен файл ЭП доверителя (плательщика)");
            }
            // A failed verification or a name mismatch is only a warning here: the user may still
            // import, and declining aborts with "Операция отменена.".
            try
            {
                checkPrincipalSignature();
            }
            catch (Exception e)
            {
                if (!Courier.NET.GUI.CourierGUI.Instance.showWarningDlg("Приложенная подпись недействительна либо не соответствует документу:\r\n" + e.Message + "\r\nЕсли Вы уверены в ее корректности, то можете отправить этот документ. Но, скорее всего, он будет отвергнут.\r\nВсе равно импортировать?"))
                {
                    throw new Exception("Операция отменена.");
                }
            }

        }

        /// <summary>
        /// Requires signFileName to be set first. CryptUtils.checkDetachedSignature checks the
        /// signature bytes against the full document bytes and returns the parsed CMS in verify.
        /// </summary>
        protected void checkPrincipalSignature()
        {
            byte[] docData = File.ReadAllBytes(originalFileName);
            byte[] sgnData = File.ReadAllBytes(signFileName);
            SignedCms verify;
            CryptUtils.checkDetachedSignature(docData, sgnData, out verify);
            // The subject is taken from the first signer's own certificate when present, otherwise
            // from the first certificate carried in the CMS.
            Dictionary<string, string> cert = ASN1Parser.parse((verify.SignerInfos.Count > 0 && verify.SignerInfos[0].Certificate != null ? verify.SignerInfos[0].Certificate : verify.Certificates[0]).Subject);
            string fioFromCert = ASN1Parser.getName(cert);
            // Names are compared ignoring case, unlike the comparisons in checkDovFileExtra. A
            // mismatch throws, and checkImportAvailability turns that into a warning.
            if (!fioFromCert.Equals(hr.SignerFIO, StringComparison.OrdinalIgnoreCase))
            {
                throw new Exception("ФИО подписанта в документе [" + hr.SignerFIO + "] не совпадает с ФИО владельца сертификата приложенной ЭП [" + fioFromCert + "]");
            }
        }

        /// <summary>
        /// Signs the whole file at fname with a certificate the user chooses, looked up by
        /// thumbprint in the current user's personal store. Cancelling the choice throws, so no
        /// .sgn file is written. multiDocContext is cleared both before and after the certificate
        /// dialog.
        /// </summary>
        private byte[] generateSgn(String fname)
        {
            multiDocContext?.Clear();
            SignedCms signedCms;
            CourierCert cc = chooseCertificate("Выберите сертификат для подписи", null, false, out _);
            if (cc == null) throw new Exception("Без ЭП доверителя (плательщика) импортировать полный комплект невозможно!");
            X509Certificate2 cert = CryptUtils.getCertFromStore(cc.Thumbprint, StoreName.My, StoreLocation.CurrentUser);
            multiDocContext?.Clear();
            return CryptUtils.sign(File.ReadAllBytes(fname), cert, out signedCms, true);
        }

        protected override void importExtraFiles()
        {
            // Attaches the signature found or created in checkImportAvailability as an extra file
            // of the document.
            DefaultDocumentPlugin ddp = document.getDocPlugin() as DefaultDocumentPlugin;
            ddp.attachFile(signFileName);
        }

        protected override void createXMLHeaderReader(String filename)
        {
            // The file name argument is not used. The parser built here supplies SignerFIO for
            // both the signature check and the name checks.
            hr = new UT229DovelParser("XDesc");
        }

        //Доп. проверки после открытия головного файла (для доверенностей)
        //ФИО руководителя НПЮЛ в блоке СвРукОрг
        //Если документ - ИП, то ФИО ИП из блока НПФЛ/ФИО
        protected override void checkDovFileExtra(Byte[] docVontent)
        {
            // Two documents are compared: docVontent is parsed from memory, while the file at
            // originalFileName is reloaded from disk.
            XmlDocument docDoc = new XmlDocument();
            docDoc.Load(new MemoryStream(docVontent));
            XmlDocument originalDoc = new XmlDocument();
            originalDoc.Load(originalFileName);

            //ФИО из формализованного документа 
            //В этом документе руководитель - это в первую очередь руководитель НПЮЛ в блоке СвРукОрг
            //Если документ - ИП, то ФИО ИП из блока НПФЛ
            XmlNode rukFizLica = docDoc.SelectSingleNode("Файл/Документ/СвПредст/НПЮЛ/СвРукОрг/ФИО");
            if (rukFizLica == null) rukFizLica = docDoc.SelectSingleNode("Файл/Документ/СвПредст/НПФЛ/ФИО");
            // If neither block exists, the check fails outright, unlike the later checks, which
            // only ask the user.
            if (rukFizLica == null) throw new Exception("Не обнаружили блока с ФИО Представителя в доверенности.");
            string fioRuk = MNSFileParser.getFIOFromNode(rukFizLica);

            // This is an exact, case-sensitive comparison. On a mismatch the user may continue or
            // abort, and aborting throws with the same text.
            if (!hr.SignerFIO.Equals(fioRuk))
            {
                string warn = "Несовпадение ФИО подписанта в МЧД и ФИО руководителя представляемого лица в ИСоП: " + hr.SignerFIO + " против " + fioRuk;
                if (!CourierGUI.Instance.showWarningDlgYesNo(warn + "\r\nПродолжить?"))
                {
                    throw new Exception(warn);
                }
            }
            //<СвУпПред><СвПред><СведФизЛ><ФИО> на обоих слоях

            //ФИО из исходного документа
            var fioList1 = originalDoc.SelectNodes("Файл/Документ/СвУпПред/СвПред/СведФизЛ/ФИО");
            // The original file is tried under three paths in turn, and the first path with any
            // matches is used.
            if (fioList1.Count == 0)
            {
                fioList1 = originalDoc.SelectNodes("Файл/Документ/Передов/СвУпПред/СведФизЛ/ФИО");
            }
            if (fioList1.Count == 0)
            {
                fioList1 = originalDoc.SelectNodes("Файл/Документ/Довер/СвУпПред/СведФизЛ/ФИО");
            }
            // Problems found from here on are collected into one text, so the user gets a single
            // prompt covering all of them.
            var fioNotFoundError = "";
            if (fioList1.Count == 0)
            {
                fioNotFoundError = "Не обнаружили блока с ФИО Уполномоченного Представителя в МЧД.\r\n";
            }
            XmlNode rukFizLica2 = docDoc.SelectSingleNode("Файл/Документ/СвУпПред/СвПред/СведФизЛ/ФИО");
            if (rukFizLica2 == null)
            {
                fioNotFoundError += "Не обнаружили блока с ФИО Уполномоченного Представителя в ИСоП.\r\n";
            }
            // When the block is absent, the name is empty, and the mismatch text below is skipped
            // because rukFizLica2 is null.
            string fioRuk2 = rukFizLica2 != null ? MNSFileParser.getFIOFromNode(rukFizLica2) : "";

            string collectedFios = "";
            bool hasOneMatched = false;
            // One match is enough. With names [A, B] in the original and B in the parsed document,
            // the loop stops at B. Names read up to the match are kept in collectedFios only for
            // the message.
            foreach (var docFio in fioList1)
            {
                fioRuk = MNSFileParser.getFIOFromNode(docFio as XmlNode);
                collectedFios = collectedFios + fioRuk + " ";
                if (fioRuk2.Equals(fioRuk))
                {
                    hasOneMatched = true;
                    break;
                }
            }
            collectedFios = collectedFios.Trim();
            // A mismatch is reported only when both sides have names, so a missing block produces
            // only its own notice.
            if (fioList1.Count > 0 && rukFizLica2 != null && !hasOneMatched)
            {
                fioNotFoundError = fioNotFoundError + "Несовпадение ФИО Уполномоченного Представителя в МЧД и ИСоП: " + collectedFios + " против " + fioRuk2 + "\r\n";
            }
            if (!string.IsNullOrEmpty(fioNotFoundError))
            {
                if (!CourierGUI.Instance.showWarningDlgYesNo(fioNotFoundError + "Продолжить?"))
                {
                    throw new Exception(fioNotFoundError);
                }
            }
        }
    }
}
