/*
 * Builds the outgoing transport container for a document under order No. 534. prepareContainer
 * runs the steps in this order: it checks that the local organization has a subject identifier,
 * fills in the sender, the recipient and an optional special operator, then adds the main
 * document, each attachment and finally a description document. The main document and the
 * attachments are size-checked, compressed and encrypted for the recipient certificates, and each
 * gets its signatures with the matching signer moved to the front. prepareToSign writes the
 * description attachment from attributes of the main XML, and prepareDescription later reads that
 * same attachment back, so it must exist by then. The class also builds the attachment file name,
 * the message subject and the extra headers, and it ranks delivery states.
 */
using System;
using System.Collections.Generic;
using MelveLin.transport;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using MelveLin.engine;
using Courier.NET.engine;
using MelveLin.util;
using Courier.NET.DB;
using MelveLin.GUI;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Threading;

namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
    public class ExchangeDocPlugin534Base : DefaultExchangeDocPlugin
    {
        /// <summary>
        /// Maps DocType names to type codes and stays null until init runs. prepareMainDocument and
        /// prepareDescription index it directly, so a missing key throws there, while
        /// prepareAttachments ignores a missing key and leaves DocTypeCode unset.
        /// </summary>
        public Dictionary<string, string> docTypeCodes = null;

        /// <summary>
        /// These names and codes feed the container header, generateAttachmentName,
        /// generateMsgSubject and generateHeaders, so a derived plugin that reassigns them changes
        /// all of those outputs together.
        /// </summary>
        protected string mainDocType = "декларация";
        protected string mainDocTypeCode = "01";
        protected string mainDocContentType = "xml";
        protected string exchangeType = "Декларация";
        protected string exchangeTypeCode = "01";
        protected string transactionType = "ДекларацияНП";
        protected string transactionTypeCode = "01";

        /// <summary>
        /// Used both as the name under which generateDescription attaches the description and as
        /// the description's OriginalDocFileName inside the container.
        /// </summary>
        protected string descriptionFileName = "TR_DEKL.xml";
        protected string descriptionDocType = "описание";
        protected string descriptionDocTypeCode = "02";

        protected override void init()
        {
            base.init();
            descriptionFileName = "TR_DEKL.xml";
            docTypeCodes = new Dictionary<string, string>();
            docTypeCodes["квитанцияОПриеме"] = "06";
            docTypeCodes["декларация"] = "01";
            docTypeCodes["описание"] = "02";
            docTypeCodes["извещениеОВводе"] = "08";
            docTypeCodes["уведомлениеОбОтказе"] = "05";
            docTypeCodes["подтверждениеДатыОтправки"] = "04";
            docTypeCodes["извещениеОПолучении"] = "09";
            docTypeCodes["уведомлениеОбУточнении"] = "07";
            docTypeCodes["доверенность"] = "03";
            docTypeCodes["приложение"] = "10";

            docTypeCodes["описаниеОшибочногоПакета"] = "описаниеОшибочногоПакета"; // по ошибке ФНС для ТР_СБОР
            // Both this entry and "декларация" map to "01", so the mapping cannot be reversed from
            // code to name.
            docTypeCodes["сообщениеОбОшибке"] = "01"; //по ошибке ФНС
        }

        public override UniFormatContainer prepareContainer(X509Certificate2Collection rcptCerts)
        {
            // Fails before any container work starts; the message tells the user to fill in the
            // subject identifier.
            if (string.IsNullOrEmpty(engine.LocalOrganization.subjectIdentifier))
            {
                throw new Exception("У этой организации не заполнен Идентификатор Субъекта.\r\nВы не сможете корректно производить документооборот по 534-му приказу, пока не заполните его (если Вы не знаете свой Идентификатор Субъекта, узнайте его в Центре поддержки клиентов).");
            }

            try
            {
                UniFormatAbonent sender = new UniFormatAbonent();
                // The sender is identified by its subject identifier, but the recipient tax office
                // is identified by its code.
                string id = document.getSender().subjectIdentifier;
                sender.subjectIdentifier = id;
                sender.subjectType = "абонент";

                UniFormatAbonent recipient = new UniFormatAbonent();
                recipient.subjectIdentifier = document.getRecipient().code;
                recipient.subjectType = "налоговыйОрган";

                // ProgramVersionLocal is static, so every call overwrites the value that all
                // containers share.
                UniFormatContainer.ProgramVersionLocal = GenericArmEngine.ProductName + " " + GenericArmEngine.ProductVersion;
                UniFormatContainer container = new UniFormatContainer()
                {
                    ExchangeId = document.GUID,
                    FileName = document.filename,
                    TransactionType = transactionType,
                    TransactionTypeCode = transactionTypeCode,
                    ExchangeType = exchangeType,
                    ExchangeTypeCode = exchangeTypeCode,
                    FormatVersion = "ФНС:1.0",
                    Sender = sender,
                    Recipient = recipient
                };

                CourierAbonent oper = engine.LocalOrganization.getMailServer();
                // A special operator is added only when the mail server's identifier is exactly
                // three characters long; otherwise the container has no SpecOperator.
                if (oper != null && oper.subjectIdentifier.Length == 3)
                    container.SpecOperator = new UniFormatAbonent(oper.subjectIdentifier, "спецоператор"); 

                // The documents are added in a fixed order: main document, then attachments, then
                // the description through the virtual addDescriptionToContainer hook.
                container.addDocument(prepareMainDocument(rcptCerts));
                foreach (UniFormDocument d in prepareAttachments(rcptCerts))
                    container.addDocument(d);

                addDescriptionToContainer(rcptCerts, container);
               
                return container;
            }
            catch (Exception e)
            {
                // The error is logged with the file name, and then the same exception is rethrown
                // to the caller.
                RennefenLogger.error("Ошибка при формировании транспортного контейнера " + document.filename, e);
                throw;
            }
        }

        /// <summary>
        /// Overridable hook so a derived plugin can replace or leave out the description document.
        /// </summary>
        protected virtual void addDescriptionToContainer(X509Certificate2Collection rcptCerts, UniFormatContainer container)
        {
            container.addDocument(prepareDescription(rcptCerts));
        }

        protected virtual UniFormDocument prepareMainDocument(X509Certificate2Collection rcptCerts)
        {
            UniFormDocument doc = new UniFormDocument();
            // The container entry gets a random GUID-based ".bin" name, while UseOriginalFileName
            // with OriginalDocFileName keeps the user's file name.
            string name = TextUtils.getGUIDNoDashes();
            doc.DocFileName = name + ".bin";
            doc.UseOriginalFileName = true;
            doc.OriginalDocFileName = document.filename;
            doc.DocContent = document.getFile();
            doc.DocType = mainDocType;
            doc.DocTypeCode = docTypeCodes[doc.DocType];
            doc.DocContentType = mainDocContentType;
            // When mainDocContentType is empty, the content type is taken from the file name's
            // extension instead.
            if (string.IsNullOrEmpty(doc.DocContentType)) doc.setDocContentTypeByFilename(document.filename);
            doc.DocGUID = document.GUID;
            // getWarnings is true here, so a signer mismatch or a missing signer can open dialogs
            // and abort the whole send if the user declines.
            List<CourierSignature> sigs = ReorderSign(document.getSignatures(false, false), true);
            foreach (CourierSignature s in sigs)
            {
                // Only signatures with no AttId are appended, meaning those on the document
                // itself. They are appended in the order ReorderSign returns.
                if (s.AttId == null) doc.appendSignature(s.File, "абонент");
            }
            // The raw size is checked before compressing and the zipped size after. Encryption
            // runs last, on the compressed content.
            checkMainDocSize(document.filename, doc.DocContent.Length);

            doc.compress();
            checkCompressedContentSize(document.filename, doc.DocZippedContent.Length);

            doc.encrypt(rcptCerts);
            return doc;
        }

        protected virtual List<CourierSignature> ReorderSign(List<CourierSignature> signs, bool getWarnings)
        {
            // Reads the "Подписант" and "УПФИО" headers. The signature matching either of them is
            // moved to the front of the list, and the list is changed in place and also returned.
            string PFiO = document.getHeader("Подписант").Trim();
            string UPFiO = document.getHeader("УПФИО").Trim();

            // The mismatch warning appears only when both names are present and differ ignoring
            // case. Declining it throws RegularExceptionWithMessage tagged "WARN".
            if (!string.IsNullOrEmpty(PFiO) && !string.IsNullOrEmpty(UPFiO) && getWarnings) { 
                if (!PFiO.Equals(UPFiO, StringComparison.OrdinalIgnoreCase)) {
                if (!engine.getGUI().showWarningDlg("По приказу №534, значение тэга Подписант [" + PFiO + "] "
                     + "в файле НБО/ИОН обязано совпадать с ФИО УП [" + UPFiO + "] в приложенном файле доверенности."
                     + "\r\nДокумент с расхождением в этих полях с большой вероятностью будет отвергнут сервером НО."
                     + "\r\nРекомендуется приложить корректную доверенность к файлу НБО/ИОН."
                     + "\r\nВсе равно продолжить?"))
                        throw new RegularExceptionWithMessage("Расхождение данных о Подписанте и Уполномоченном Представителе", "WARN");
                }
            }

            // With neither header filled in, no reordering or signer check takes place.
            if (string.IsNullOrEmpty(PFiO) && string.IsNullOrEmpty(UPFiO))
            {
                return signs;
            }

            CourierSignature upSig = null;
            foreach (CourierSignature sig in signs)
            {
                string sigFIO = sig.FIO;
                // Underscores in the signature's FIO become spaces before comparing. For example,
                // "A_B C" becomes "A B C" and then matches a header "a b c".
                if (sigFIO !=null) sigFIO = sigFIO.Replace('_',' ').Trim();
                // The first signature matching either header name wins, and later matches are
                // ignored.
                if (!string.IsNullOrEmpty(sigFIO) && (sigFIO.Equals(PFiO, StringComparison.OrdinalIgnoreCase) || sigFIO.Equals(UPFiO, StringComparison.OrdinalIgnoreCase)))
                {
                    upSig = sig;
                    break;
                }
            }

            if (upSig != null)
            {
                signs.Remove(upSig);
                signs.Insert(0, upSig);
            }
            else
            {
                // The warning names the authorized representative if known, and otherwise the
                // signer.
                string signerName = UPFiO;
                if (string.IsNullOrEmpty(signerName)) signerName = PFiO;
                // With getWarnings false, as for attachments, a missing signer is accepted
                // silently and the list is returned unchanged.
                if (getWarnings)
                {
                    if (!engine.getGUI().showWarningDlg("Документ не подписан подписью УП или Подписанта [" + signerName + "].\r\nДокумент с большой вероятностью будет отвергнут сервером НО.\r\nРекомендуется отозвать все подписи и подписать документ заново.\r\nВсе равно продолжить?"))
                        throw new Exception("Отсутствует ЭП подписанта, упомянутого в Доверенности либо в отправляемом документе!");
                }
            }

            return signs; 
        }

        protected virtual List<CourierAttachment> getAttachments()
        {
            // Excludes attachments of type "описание" so the description is not sent twice; it is
            // added separately by prepareDescription.
            return AGenericDBRecord.getAll<CourierAttachment>("ATT_DOC_ID=@param1 and ATT_DOC_TYPE!=@param2", "", document.Id, "описание");
        }

        /// <summary>
        /// Each attachment becomes its own container document. It keeps its GUID and type, gets a
        /// random ".bin" name, and is compressed and then encrypted, with size checks before and
        /// after compressing.
        /// </summary>
        protected virtual List<UniFormDocument> prepareAttachments(X509Certificate2Collection rcptCerts)
        {
            List<UniFormDocument> docs = new List<UniFormDocument>();
            foreach (CourierAttachment a in getAttachments())
            {
                UniFormDocument attachmentDoc = new UniFormDocument();
                attachmentDoc.UseOriginalFileName = true;
                attachmentDoc.OriginalDocFileName = a.FileName;
                attachmentDoc.DocGUID = a.GUID;
                attachmentDoc.DocType = a.attDocType;
                attachmentDoc.setDocContentTypeByFilename(a.FileName); //XML/Binary
                try
                {
                    attachmentDoc.DocTypeCode = docTypeCodes[a.attDocType];
                }
                catch { }
                attachmentDoc.DocFileName = TextUtils.getGUIDNoDashes() + ".bin";
                checkAttSize(a.FileName, a.Size);

                //сжатие стрима
                bool fileSizeLessOrEqMemoryLimit = a.Size <= engine.getIntSetting("Debug", "StreamMemoryLimit", 64 * 1048576);
                if (fileSizeLessOrEqMemoryLimit)
                {
                    attachmentDoc.DocContent = a.getFile();
                    attachmentDoc.compress();
                }
                else
                {
                    GenericArmGUI.showProgressForm("Сжатие вложения " + a.FileName, -1);
                    using (System.IO.Stream s = a.getFileStream())
                    {
                        attachmentDoc.compressFromStream(s, a.FileName, a.Size);
                    }
                    GenericArmGUI.hideProgressForm();
                }


                checkCompressedContentSize(a.FileName, attachmentDoc.DocZippedContent.Length);
                // Only attachments within the memory limit take the threaded path. Larger ones are
                // encrypted directly on the calling thread, which blocks the UI.
                if (fileSizeLessOrEqMemoryLimit)
                {
                    GenericArmGUI.showProgressForm("Шифрование вложения " + a.FileName, -1);
                    // Encryption runs on a worker thread while the loop keeps the UI responsive
                    // with DoEvents, polling every 200 ms. The loop waits for the worker to finish,
                    // and an error from encrypt is raised here on the calling thread.
                    Exception encryptError = null;
                    Thread t = new Thread((p) => {
                        try
                        {
                            attachmentDoc.encrypt(rcptCerts);
                        }
                        catch (Exception ex)
                        {
                            encryptError = ex;
                        }
                    });
                    t.Start();
                    while (t.IsAlive)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        Thread.Sleep(200);
                    }
                    GenericArmGUI.hideProgressForm();
                    if (encryptError != null) throw encryptError;
                }
                else
                {
                    attachmentDoc.encrypt(rcptCerts);
                }

                // The document is added to the list before its signatures are appended. Because
                // the list holds a reference, the signatures still end up in the returned
                // document.
                docs.Add(attachmentDoc);
                // ReorderSign runs without warnings here, and only signatures whose AttId equals
                // this attachment's Id are appended.
                List<CourierSignature> sigs = ReorderSign(a.getSignatures(), false);
                foreach (CourierSignature s in sigs)
                {
                    if (s.AttId == a.Id)
                        attachmentDoc.appendSignature(s.File, "абонент");
                }
            }
            return docs;
        }

        protected virtual UniFormDocument prepareDescription(X509Certificate2Collection rcptCerts)
        {
            UniFormDocument doc = new UniFormDocument();
            string name = TextUtils.getGUIDNoDashes();
            doc.DocFileName = name + ".bin";
            doc.OriginalDocFileName = descriptionFileName;
            doc.UseOriginalFileName = true;
            // Reads the description attachment that prepareToSign created. The query finds it by
            // document Id and the "описание" type.
            doc.DocContent = CourierAttachment.get<CourierAttachment>("ATT_DOC_ID=@param1 and ATT_DOC_TYPE=@param2", document.Id, descriptionDocType).getFile();
            doc.DocType = descriptionDocType;
            doc.DocTypeCode = docTypeCodes[doc.DocType];
            doc.DocContentType = "xml";
            // DocGUID here is the random name stem, not the document's GUID.
            doc.DocGUID = name;
            return doc;
        }

        /// <summary>
        /// Deletes any earlier description and writes a fresh one from the current main XML, so
        /// re-signing never leaves a stale description behind. It always returns true.
        /// </summary>
        public override bool prepareToSign()
        {
            //удалим вложение-описание если оно есть
            CourierAttachment att = CourierAttachment.get<CourierAttachment>("ATT_DOC_ID=@param1 and ATT_DOC_TYPE=@param2", document.Id, "описание");
            if (att != null) att.delete();

            XmlDocument xml = new XmlDocument();
            xml.LoadXml(document.getDocContentXML());
            XmlNode docFile = document.getDocumentXmlNode(xml);

            string fnsKorrNom = XmlUtil.getAttrValue(docFile, "КоррНом");
            // An empty "КоррНом" counts as "0" and gives "первичный"; any other value, such as
            // "1", gives "корректирующий".
            if (fnsKorrNom == "") fnsKorrNom = "0";

            generateDescription(XmlUtil.getAttrValue(docFile, "НаимФОтч"), XmlUtil.getAttrValue(docFile, "КНД"), fnsKorrNom == "0"?"первичный":"корректирующий", XmlUtil.getAttrValue(docFile, "ГодОтч"), XmlUtil.getAttrValue(docFile, "ПериодОтч"), XmlUtil.getAttrValue(docFile, "КодНОРег"), XmlUtil.getAttrValue(docFile, "ИдПол"));
            return true;
        }

        /// <summary>
        /// Values are inserted into the XML text without escaping, so a value containing "&lt;" or
        /// "&amp;" makes LoadXml throw. The result is saved in Windows-1251 and attached as type
        /// "описание".
        /// </summary>
        protected void generateDescription(string formName, string formKND, string documentType, string year, string periodCode, string taxCode, string taxCodeByLocation)
        {
            XmlDocument desc = new XmlDocument();
            string str = string.Format(@"<описание>
                    <имяФормы>{0}</имяФормы>
                    <КНДФормы>{1}</КНДФормы>
                    <видДокумента>{2}</видДокумента>
                    <год>{3}</год>
                    <кодПериода>{4}</кодПериода>
                    <НОПоМестуУчета>{5}</НОПоМестуУчета>
                    <НОПоМестуНахождения>{6}</НОПоМестуНахождения>
                </описание>", formName, formKND, documentType, year, periodCode, taxCode, taxCodeByLocation);

            desc.LoadXml(str);
            document.attachFile(descriptionFileName, XmlUtil.saveIn1251(desc), "описание", false);
        }

        protected virtual string getMainDocType()
        {
            return mainDocType;
        }
        
        //ИНН_ОТПРАВИТЕЛЯ_ИНН_ПОЛУЧАТЕЛЯ_УИД_ОТПРАВИТЕЛЯ_КодВидОбмена_КодВидТранз_КодТипаОсновногоДок.zip
        //тип основного документа см. файл Приложение №1 к ТР? или для НП:
        //01 — Декларация.
        //05 — Квитанция о приеме налоговой декларации (налогового расчета), налогового расчета об авансовых платежах.
        //07 — Уведомление об уточнении требований о представлении пояснений, представлении документов.
        //08 — Извещение о вводе.
        //09 — Извещение о получении.
        //10 — Описание налоговой формы / налоговой декларации / налогового расчета с неполным заполнением полей на бумажном носителе.


        public override string generateAttachmentName(CourierDocument doc)
        {
            // Sender and recipient parts come from getAbonentIdentifier for the passed doc, but
            // the GUID comes from the plugin's own document. With the default codes the name ends
            // in "_01_01_01.zip".
            CourierAbonent sender = doc.getSender();
            CourierAbonent recipient = doc.getRecipient();
            return "FNS_"
                + getAbonentIdentifier(sender) + "_"
                + getAbonentIdentifier(recipient) + "_"
                + document.GUID + "_"
                + exchangeTypeCode + "_"
                + transactionTypeCode + "_"
                + mainDocTypeCode
                + ".zip";
        }        

        
        public override string generateMsgSubject()
        {
            // With the defaults this gives "ФНС:1.0-декларация-ДекларацияНП".
            return "ФНС:1.0-" + mainDocType + "-" + transactionType;
        }
     
        public override List<string> generateHeaders()
        {
            List<string> res = base.generateHeaders();
            // These are appended after the base headers. The version is fixed at "1.2", unlike
            // FormatVersion "ФНС:1.0" in the container.
            res.Add("X-Tax-Code: " + transactionTypeCode);
            res.Add("X-Tax-Version: 1.2");
            res.Add("X-Tax-FlowTypeCode: " + exchangeTypeCode);
            return res;
        }


        /// <summary>
        /// Maps each state to a rank. DELIVERED and REGISTERED share 20, and the empty state ranks
        /// 0.
        /// </summary>
        private static Dictionary<string, int> statePriorities = new Dictionary<string, int>() { { "", 0 }, { "CONFIRMED", 10 }, { "PENDING", 15 }, { "DELIVERED", 20 }, { "REGISTERED", 20 }, { "ERROR", 30 }, { "REJECTED", 40 }, { "ACCEPTED", 50 }, { "ANSWER_CREATED", 60 }, { "ANSWER_SENT", 70 }, { "ANSWER_REJECTED", 75 }, { "ANSWER", 80 }, { "EOD_ERROR", 90 }, { "CANCELLED", 100 }, { "EOD_UU", 110 }, { "EOD_OK", 120 }, { "REVOKED", 130 }, { "WITHDRAW", 140 } };

        public static int getStatePriority(string state)
        {
            // An unknown state gives -1, which is below every listed state; a null state makes
            // ContainsKey throw.
            if (!statePriorities.ContainsKey(state)) return -1;
            else return statePriorities[state];
        }

        //ИНН_ОТПРАВИТЕЛЯ_ИНН_ПОЛУЧАТЕЛЯ_УИД_ОТПРАВИТЕЛЯ_КодВидОбмена_КодВидТранз_КодТипаОсновногоДок.zip
        public static string getAbonentIdentifier(CourierAbonent abonent)
        {
            // "НО" and "СОЭД" use the code, while "НП" and "Администратор" use the subject
            // identifier. Any other type also falls back to the code.
            if (abonent.type == "НО" || abonent.type == "СОЭД") return abonent.code;
            else if (abonent.type == "НП" || abonent.type == "Администратор") return abonent.subjectIdentifier;
            else return abonent.code;
        }
    }
}
