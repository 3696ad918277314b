/*
 * Imports Courier JE exchange packages picked by the user as SENT Courier documents, one package
 * at a time. For each .zip file, execute opens a container whose class depends on the local
 * organization type and skips a package already imported under the same exchange identifier. It
 * then picks an import rule from config/JEImportRules.xml that names the main document and inserts
 * the document. fillXmlHeaders adds report headers, then the main file and each attachment listed
 * by the rule are stored, and addSignatures links their signatures. If a package fails, the error
 * is logged and the user chooses whether to go on.
 */
using System;
using MelveLin.engine;
using Courier.NET.engine;
using System.Xml;
using Courier.NET.GUI;
using System.IO;
using MelveLin.transport;
using Courier.NET.DB;
using System.Windows.Forms;
using MelveLin.GUI;
using MelveLin.util;
using MelveLin.mns;
using MelveLin.pfr;
using MelveLin;
using Courier.NET.standard_plugins.pfr;

namespace CourierPluginNalogPFR.standard_actions
{
    /// <summary>
    /// Импорт документов из Courier JE.
    /// </summary>
    [PluginAttribute]
    public class ImportFromJEAction : IActionPluginExt
    {
        /// <summary>
        /// A non-CourierEngine engine is passed on as null.
        /// </summary>
        public bool execute(GenericArmEngine engine, string parameter)
        {
            return execute(engine is CourierEngine ? (CourierEngine)engine : null, parameter);
        }

        /// <summary>
        /// Возвращает true в случае успешного выполнения.
        /// </summary>
        public bool execute(CourierEngine engine, string parameter)
        {
            CourierGUI GUI = CourierGUI.Instance;

            XmlDocument importRules = new XmlDocument();
            // The rules file is loaded before any dialog and outside the per-package try, so a
            // missing or malformed file throws out of execute and nothing is imported.
            importRules.Load(Application.StartupPath + "/config/JEImportRules.xml");
            
            // WinForms filter syntax is description|pattern. Only .zip files whose names start
            // with the local organization's subject identifier and an underscore are listed. For
            // an identifier "123", the pattern is "123_*.zip".
            string filter = "Пакеты для импорта|" + engine.LocalOrganization.subjectIdentifier + "_*.zip";
            string[] files = GenericArmGUI.showMultiselectOpenFileDlg("Выберите пакеты для импорта", filter);
            // Cancelling the dialog returns false before any progress form is shown; this is the
            // only early false return.
            if (files == null || files.Length == 0)
                return false;

            CourierDocument doc;
            CourierAbonent remote;
            UniFormatContainer cont = null;

            // These locals are reassigned for each package and carry no value from one package to
            // the next that is read before being set.
            string DocCode, DocType, filename, Version;

            // The progress form opens at 0 and is redrawn after every package, then hidden after
            // the loop.
            GenericArmGUI.showProgressForm("Импорт документов из Courier JE", 0);
            int imported = 0;
            foreach (string file in files)
            {
                // Any exception inside this try, from opening the container to the final DOCS
                // update, ends only the current package and goes to the catch that asks the user
                // whether to continue.
                try
                {
                    // определяем формат
                    if (engine.LocalOrganization.type == "Страхователь")
                        cont = new PFRUniContainer(file);
                    else if (engine.LocalOrganization.type == "Респондент")
                        cont = new RSUniContainer(file);
                    else
                        cont = new UniFormatContainer(file);
                    
                    //Проверяем, загружен ли документ уже
                    CourierDocument dup = AGenericDBRecord.get<CourierDocument>(
                        "DOC_GUID=@param1 AND DOC_PURGED=0 AND DOC_SENDER_ABN_ID=@param2 AND DOC_ID=DOC_ORIG_REL_DOC_ID AND DOC_STATE<>'DELETED'",
                        cont.ExchangeId, CourierEngine.Instance.LocalOrganization.Id);
                    // The query matches only a live, unpurged document with this GUID, sent by the
                    // local organization, that is its own original related document. The DOCS
                    // update at the end of each import sets exactly that link, so an already
                    // imported package is found here.
                    if (dup != null)
                    {
                        GUI.showWarningMessage("Контейнер " + file + ", видимо, уже импортировался, пропускаем дубликат!");
                        continue;
                    }

                    // распаковываем вложения
                    foreach(UniFormDocument u in cont.Docs)
                    {
                        // Both calls run on every container document before any DocContent is read
                        // by the rule search, the description parse or the file store writes
                        // below.
                        u.decryptDummy();
                        u.decompressDummy();
                    }

                    // Ищем подходящее правило импорта для пакета
                    UniFormDocument mainDoc = null;
                    // docRule stays null unless some rule fully matches; mainDoc is only
                    // meaningful once docRule is set.
                    XmlNode docRule = null;
                    foreach (UniFormDocument u in cont.Docs)
                    {
                        string mainDocType = "";
                        XmlNodeList docRules = importRules.DocumentElement.ChildNodes;
                        foreach (XmlNode dr in docRules)
                        {
                            // A rule applies only when all three attributes equal the local
                            // organization type and the container's exchange and transaction types
                            // exactly; any mismatch skips the rule.
                            if ((XmlUtil.getAttrValue(dr, "accType") != engine.LocalOrganization.type)
                                || (XmlUtil.getAttrValue(dr, "типДокументооборота") != cont.ExchangeType)
                                || (XmlUtil.getAttrValue(dr, "типТранзакции") != cont.TransactionType))
                                continue;
                            mainDocType = XmlUtil.getAttrValue(dr, "типДокумента");
                            // A rule that matches on types but whose main document type is missing
                            // from the container is logged and the search moves on to the next
                            // rule, so the first fully matching rule wins.
                            mainDoc = (UniFormDocument)cont.getDocByType(mainDocType);
                            if (mainDoc == null)
                            {
                                RennefenLogger.warn("Для правила " + XmlUtil.getAttrValue(dr, "типДокументооборота") + " " + XmlUtil.getAttrValue(dr, "типТранзакции") + " не обнаружен ожидаемый главный документ " + XmlUtil.getAttrValue(dr, "типДокумента"));
                                continue;
                            }
                            docRule = dr;
                            break;
                        }
                        if (docRule != null)
                            break;
                    }

                    // The description is optional. If neither description document exists, or it
                    // cannot be parsed, desc stays null and the default file names and dates are
                    // used.
                    PFRDescParser desc = null;
                    try
                    {
                        PFRDescParser.Doc_Types dtype = PFRDescParser.Doc_Types.ОписаниеСведений;
                        IUniFormDocument descDoc = cont.getDocByType("описаниеСведений");
                        if (descDoc == null)
                        {
                            descDoc = cont.getDocByType("описаниеписьма");
                            dtype = PFRDescParser.Doc_Types.СопроводПисьмо;
                        }
                        XmlDocument descDocXmlDoc = new XmlDocument();
                        // The description document's raw content is parsed as XML. If descDoc is
                        // null here, the exception goes to the catch below, which leaves desc
                        // null.
                        descDocXmlDoc.Load(new MemoryStream(descDoc.DocContent));
                        desc = new PFRDescParser(descDocXmlDoc, dtype); 
                    }
                    catch (Exception pfdE)
                    {
                        RennefenLogger.warn("Ошибка разбора описания: " + pfdE.Message);
                    }

                    // This check comes after the description parse, so a missing rule still aborts
                    // only this package.
                    if (docRule == null)
                        throw new Exception("Не обнаружены правила импорта пакета " + cont.ExchangeType + " " + cont.TransactionType);

                    // Создаем документ Курьера
                    doc = new CourierDocument();
                    // The Courier document type and code come from the matched rule, not from the
                    // package contents.
                    DocType = XmlUtil.getAttrValue(docRule, "DocType");
                    DocCode = XmlUtil.getAttrValue(docRule, "DocCode");
                    remote = AGenericDBRecord.get<CourierAbonent>("ABN_CODE=@param1", cont.Recipient.subjectIdentifier);
                    if (remote == null)
                        throw new Exception("Не удалось обнаружить абонента с системным именем " + cont.Recipient.subjectIdentifier);

                    Version = "";
                    // The guessed original file name is the fallback. When a description exists,
                    // getName looks up the main document's GUID and returns this fallback if it
                    // finds nothing.
                    filename = mainDoc.guessOriginalFileName();
                    if (desc != null)
                        filename = desc.getName(mainDoc.DocGUID, filename);
                    // The recipient abonent is looked up by the subject identifier of the
                    // container recipient, and the import fails if it is unknown.
                    doc.init(DocType, DocCode, Version, filename, "Импортированный из JE пакет", engine.LocalOrganization.Id, remote.Id, "SENT");
                    // The GUID is set to the container's exchange identifier, which is the value
                    // the duplicate check and the final DOCS update key on.
                    doc.GUID = cont.ExchangeId;
                    doc.transferDate = doc.createDate;
                    if (desc != null)
                        doc.transferDate = desc.getSendDate();

                    // Insert assigns doc.Id, which the file store, signatures, attachments and
                    // header XML below all refer to.
                    doc.insert();
                    // The headers need the inserted Id; the main file and its signatures are
                    // stored after that.
                    fillXmlHeaders(doc, cont, mainDoc);

                    // Записываем вложения в файловое хранилище
                    engine.Filestore.writeFile(doc.Id, mainDoc.guessOriginalFileName(), mainDoc.DocContent);
                    // A null attachment id ties the main document's signatures to the document
                    // itself.
                    addSignatures(doc, mainDoc, null);

                    // The document XML node is read after fillXmlHeaders has saved its headers, so
                    // the preview elements below are appended to that saved content.
                    XmlNode docDescNode = doc.getDocumentXmlNode();
                    // Each non-main document becomes an attachment only when a child node of the
                    // rule lists its document type. It is attached once for each matching node.
                    foreach (UniFormDocument u in cont.Docs)
                    {
                        // The main document was already stored as the document file and is not
                        // attached again.
                        if (u == mainDoc)
                            continue;
                        // fpi is reset for each container document, so preview data never carries
                        // over to the next attachment.
                        ImportPFRSvedPlugin.PfrFilePreviewInfo fpi = null;
                        foreach (XmlNode dn in docRule.ChildNodes)
                        {
                            if (XmlUtil.getAttrValue(dn, "типДокумента") != u.DocType)
                                continue;
                            filename = u.guessOriginalFileName();
                            string AttType = XmlUtil.getAttrValue(dn, "AttType");
                            if (desc != null)
                                filename = desc.getName(u.DocGUID, filename);
                            // attachFile returns the new attachment id, which ties this
                            // attachment's signatures to it and goes into the preview element's
                            // attId attribute.
                            int AttId = doc.attachFile(filename, u.DocContent, AttType, Path.GetFileNameWithoutExtension(u.DocFileName), true);
                            addSignatures(doc, u, AttId);
                            // Preview parsing is best-effort: a failure only logs a warning, and
                            // the attachment stays.
                            try
                            {
                                // Preview info is built only for the Страхователь type; for other
                                // types the attachment and its signatures are stored without a
                                // preview element.
                                if (engine.LocalOrganization.type == "Страхователь")
                                {
                                    PFRFileParser parser = new PFRFileParser(filename, u.DocContent);
                                    fpi = new ImportPFRSvedPlugin.PfrFilePreviewInfo()
                                    {
                                        node = parser.getNodeForPreview(),
                                        type = parser.docType,
                                        desc = parser.Description,
                                        filename = Path.GetFileName(filename),
                                        docform = parser.docForm,
                                        otchPeriod = parser.ReadableReportPeriod,
                                        corrNumber = parser.corrNumber,
                                        attId = AttId.ToString()
                                    };
                                    
                                    // Обновляем версию для пачек
                                    if (doc.version == "" && AttType.StartsWith("пачка"))
                                    {
                                        // The five characters of "пачка" are cut off, so an
                                        // AttType of "пачкаXYZ" gives version "XYZ". Only the
                                        // first such attachment sets the version, because later
                                        // ones see a non-empty doc.version.
                                        doc.version = AttType.Substring(5);
                                        doc.setDocType(doc.docType, doc.Code, doc.version);
                                        doc.update();
                                    }

                                    XmlDocument n = new XmlDocument();
                                    // The values are escaped before they are inserted into the XML text.
                                    string xml = string.Format("<файл тип=\"{0}\" имя=\"{1}\" attId=\"{2}\" форма=\"{3}\" описание=\"{4}\" период=\"{5}\">{6}</файл>",
                                        System.Security.SecurityElement.Escape(fpi.type), System.Security.SecurityElement.Escape(fpi.filename), fpi.attId, System.Security.SecurityElement.Escape(fpi.docform), System.Security.SecurityElement.Escape(fpi.desc), System.Security.SecurityElement.Escape(fpi.otchPeriod), "");
                                    // The element is parsed in a separate XmlDocument and imported
                                    // into the owner document of docDescNode, because a node
                                    // cannot be appended across documents.
                                    n.LoadXml(xml);
                                    docDescNode.AppendChild(docDescNode.OwnerDocument.ImportNode(n.DocumentElement, true));
                                }
                            }
                            catch (Exception ex)
                            {
                                RennefenLogger.warn("Не смогли добавить информацию по документу " + filename + ": " + ex.Message);
                            }
                        }
                    }
                    // The content XML, including every appended файл element, is saved once after
                    // all attachments have been processed.
                    doc.updateDocContentXML(docDescNode.OwnerDocument);
                    doc.addDocHistoryItem("INFO", "IMPORT", "Импортирован из Courier JE");
                    // Обновляем инфу о релевантном документе для коллапса
                    DBHelper.execute("UPDATE DOCS" + 
                        " SET DOC_ORIG_REL_DOC_ID=@param1" +
                        " WHERE DOC_GUID=@param2",
                        doc.Id, doc.GUID);
                    // imported is incremented only after every step for the package has succeeded.
                    imported++;
                }
                catch (Exception Ex)
                {
                    RennefenLogger.error("Ошибка импорта", Ex);
                    // A true answer from the dialog skips this package and goes on with the next
                    // one; a false answer leaves the loop, and the summary still reports the
                    // packages already imported.
                    if (!GUI.showErrorDlg("Ошибка импорта пакетов JE " + Path.GetFileName(file) + "." + Ex.Message + ".\r\nПропустить и продолжить?", "Ошибка"))
                        break;
                }
                // The percentage counts only imported packages, so skipped duplicates and failures
                // keep it below 100.
                GenericArmGUI.showProgressForm("Импорт документов из Courier JE: " + imported + " из " + files.Length, 100 * imported / files.Length);
            }

            GenericArmGUI.hideProgressForm();
            // All imported documents are created in the SENT state, so the SENT folder is selected
            // to show them.
            GUI.selectGUIFolder("SENT");
            GUI.showMessage("Успешно импортировано " + TextUtils.verboseDocNum(imported));

            // true is returned after the loop, even when no package was imported.
            return true;
        }

        /// <summary>
        /// Fills the report-specific headers. For the Страхователь type, the first container
        /// document whose parse gives a non-empty description provides the year, period and
        /// description. For the Респондент type, the first "отчет" document that parses provides
        /// them. Parse errors are swallowed and the next document is tried. The exchange identifier
        /// is always written at the end.
        /// </summary>
        private void fillXmlHeaders(CourierDocument document, UniFormatContainer cont, UniFormDocument mainDoc)
        {
            CourierAbonent localOrg = CourierEngine.Instance.LocalOrganization;
            // The headers are generated before the document node is read, so dd belongs to the
            // fresh header XML that is saved at the end of this method.
            document.generateXmlHeaders();
            XmlNode dd = document.getDocumentXmlNode();
            if (localOrg.type == "Страхователь")
            {
                // Семейструктуру и описание можем и не найти
                foreach (UniFormDocument u in cont.Docs)
                {
                    try
                    {
                        // Every container document is parsed under the Courier document's file
                        // name, not its own name, and only its content changes from one try to the
                        // next.
                        PFRFileParser parser = new PFRFileParser(document.filename, u.DocContent);
                        if (!String.IsNullOrEmpty(parser.Description))
                        {
                            XmlUtil.setAttrValue(dd, "ГодОтч", parser.reportingYear);
                            XmlUtil.setAttrValue(dd, "ПериодОтч", parser.reportingQuarter);
                            document.description = parser.Description;
                            break;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            else if (localOrg.type == "Респондент")
            {
                // This default description stays if no "отчет" document parses.
                document.description = "Стат.отчетность";
                foreach (UniFormDocument u in cont.Docs)
                {
                    if (u.DocType != "отчет")
                    {
                        continue;
                    }
                    try
                    {
                        // File names starting with "NO_" (in any case) are parsed as tax XML
                        // reports; all others are parsed as statistics report file names.
                        if (document.filename.ToUpper().StartsWith("NO_"))
                        {
                            MNSXmlFileHeaderInfo parser = new MNSXmlFileHeaderInfo("XDesc");
                            parser.parse(document.filename, u.DocContent);
                            XmlUtil.setAttrValue(dd, "КНД", parser.KND);
                            XmlUtil.setAttrValue(dd, "ГодОтч", parser.PeriodYear);
                            XmlUtil.setAttrValue(dd, "ПериодОтч", parser.PeriodCode);
                            XmlUtil.setAttrValue(dd, "ТипПериода", MNSSimpleDocumentOld.getReadablePeriodForCode(parser.PeriodCode, "", ""));
                            XmlUtil.setAttrValue(dd, "ИдФайл", parser.IdFile);
                            // The period number, report number and report kind are fixed values in
                            // this branch, not parsed from the file.
                            XmlUtil.setAttrValue(dd, "НомерПериода", "1");
                            XmlUtil.setAttrValue(dd, "НомерОтч", "1");
                            XmlUtil.setAttrValue(dd, "ВидОтч", "бухгалтерский");
                            XmlUtil.setAttrValue(dd, "ИНННП", parser.INN);
                            XmlUtil.setAttrValue(dd, "НаимНП", parser.PayerName);
                            XmlUtil.setAttrValue(dd, "КПП", parser.KPP);
                            XmlUtil.setAttrValue(dd, "Версия", parser.Version);
                            XmlUtil.setAttrValue(dd, "КоррНом", parser.CorrNum);
                            // The document type is kept; only the code changes to "БухСтатОтч",
                            // and the version is cleared.
                            document.setDocType(document.docType, "БухСтатОтч", "");
                            document.description = "КНД:" + parser.KND + " Версия:" + parser.Version + " за " + MNSSimpleDocumentOld.getReadablePeriodForCode(parser.PeriodCode, "", "") + " " + parser.PeriodYear + " [" + MNSSimpleDocumentOld.getReadableNameForKND(parser.KND) + "]";
                        }
                        else
                        {
                            RSReportFilenameParser parser = new RSReportFilenameParser(document.filename, true);
                            // In this branch the OKUD value parsed from the file name becomes the
                            // document code.
                            document.setDocType(document.docType, parser.OKUD, "");
                            XmlUtil.setAttrValue(dd, "ГодОтч", parser.perYear);
                            XmlUtil.setAttrValue(dd, "ТипПериода", parser.perType);
                            XmlUtil.setAttrValue(dd, "ИДП", parser.IDP);
                            XmlUtil.setAttrValue(dd, "НомерПериода", parser.perNum);
                            XmlUtil.setAttrValue(dd, "НомерОтч", "1");
                            XmlUtil.setAttrValue(dd, "ВидОтч", "статистический");
                            document.description = RosstatHelper.getReadableFormNameByOKUD(parser.OKUD, parser.IDF) + " за период " + parser.perNum + " " + parser.perType + " " + parser.perYear + "г.";
                        }
                        // The update is written only after a successful parse, and the loop stops
                        // at the first "отчет" document that parses.
                        document.update();
                        break;
                    }
                    catch
                    {
                    }
                }
            }

            // The exchange identifier is written in every case, whether or not any report-specific
            // header was filled.
            XmlUtil.setAttrValue(dd, "идентификаторДокументооборота", cont.ExchangeId);

            document.updateDocContentXML(dd.OwnerDocument);
        }

        /// <summary>
        /// Checks and stores each signature of the package document against the Courier document. A
        /// null attId links the signature to the main document rather than to an attachment. The
        /// plugin must be a DefaultExchangeDocPlugin, or the cast throws.
        /// </summary>
        private void addSignatures(CourierDocument document, UniFormDocument doc, int? attId)
        {
            // The plugin is chosen for the Courier document, and its checkSignature turns each
            // package signature into a CourierSignature record.
            DefaultExchangeDocPlugin plug = (DefaultExchangeDocPlugin)CourierEngine.Instance.PluginsManager.getExchangeDocPlugin(document);
            foreach (DigitalSignInfo info in doc.SignList)
            {
                CourierSignature sign = plug.checkSignature(doc, info);
                // Each signature is bound to the inserted document's Id before insert, so
                // addSignatures must run after doc.insert.
                sign.DocId = document.Id;
                sign.AttId = attId;
                sign.insert();
            }
        }

        /// <summary>
        /// The action is offered only to the two organization types that the import rules and
        /// containers handle.
        /// </summary>
        public bool isAvailableInCurrentMode()
        {
            string localType = CourierEngine.Instance.LocalOrganization.type;
            // The comparisons are exact and case-sensitive, matching the type checks in execute
            // and fillXmlHeaders.
            return localType.Equals("Страхователь") || localType.Equals("Респондент");
        }
    }
}
