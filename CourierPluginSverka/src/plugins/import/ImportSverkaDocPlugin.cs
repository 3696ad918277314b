/*
 * Imports a purchase or sales book file as a locally stored Сверка document after the user
 * confirms it in an import form. In import, parseInputFile builds a parser through getParser and
 * reads a digest of the file, and checkFormat compares the digest's quarter with ExtraParams. The
 * form previews the file's first 4 KB. After confirmation the whole file is parsed so that
 * generateXmlContent can write the totals as headers. The newest stored book with the same code
 * and quarter is then looked up; if the user agrees, the two books are compared and an import
 * protocol document linked to the new book is created. getParser returns null here, so subclasses
 * supply the parser and may add headers and a description.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using MelveLin.util;
using Courier.NET.engine;
using Courier.NET.standard_plugins;
using Courier.NET.standard_plugins.pfr;
using System.Windows.Forms;
using MelveLin;
using Courier.NET.GUI;
using System.Xml;
using System.Drawing;
using Courier.NET.DB;
using MelveLin.GUI;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;
using CourierPluginSverka.util;
using System.IO;
using CourierPluginSverka.documents;

namespace CourierPluginSverka.plugins.import
{
    [CourierDocPlugin]
    public class ImportSverkaDocPlugin : DefaultImportDocPlugin
    {
        protected string senderRSCode = "";
        protected string description;
        /// <summary>
        /// Created in parseInputFile and shared by the digest read, the full parse in import,
        /// header generation and the protocol's period list.
        /// </summary>
        protected KnigaSaxParser parser;
        /// <summary>
        /// Field values from the quick scan of the file; ДатаСчФПрод gives the quarter and НомКорр
        /// is copied into the headers.
        /// </summary>
        protected Dictionary<string, string> digest;
        /// <summary>
        /// Difference lines collected by compareWithBook and written into the protocol; stays empty
        /// when no comparison runs.
        /// </summary>
        protected List<string> bookDiffs = new List<string>();
        /// <summary>
        /// The newest earlier book for the same quarter found during import, or null; used for
        /// linking and in the protocol.
        /// </summary>
        protected CourierDocument previousBook = null;

        protected override void init()
        {
            docType = "Сверка";
        }

        public override bool import(string filename)
        {
            FullFileName = filename;
            // The raw name is kept in FullFileName. The working copy has every '|' removed and is
            // trimmed before it is opened.
            filename = filename.Replace("|", "").Trim();
            try
            {
                // checkImportAvailability signals refusal with ImportCancelException, which ends
                // the import with false.
                checkImportAvailability();
            }
            catch (ImportCancelException)
            {
                return false;
            }
            GenericArmGUI.showProgressForm("Проверка документов", -1);
            GenericArmGUI.hideProgressForm();
            checkRecipientEmailDomain = false;
            using (DefaultImportDocForm form = new DefaultImportDocForm())
            {
                docstr = null;
                form.MsgTextBox.BackColor = System.Drawing.Color.BlanchedAlmond;
                form.Text = "Импорт файлов Книг Покупок/Продаж";
                form.SetEnableViewFormLink = false;
                // Candidates come from getTargetAbonentsQuery, which limits them to the local
                // organization's own id. The box is then locked so the choice can't be changed.
                List<CourierAbonent> recipients = fillRecipientsList(form.RcptBox);
                form.RcptBox.Enabled = false;
                RennefenLogger.info("Разбор файла " + filename);
                // Must run before checkFormat, which reads the digest this sets.
                parseInputFile(filename);
                checkFormat(filename, content);
                string internalFileName = generateInternalFileName(filename);
                form.FileNameBox.Text = internalFileName;
                if (docstr == null)
                    docstr = Encoding.GetEncoding(1251).GetString(FileUtils.ReadNoLessThan(filename, 4096));
                // Longer text is cut to 4096 characters with a note appended; a 10000-character
                // text shows its first 4096 characters plus the note.
                form.MsgTextBox.Text = (docstr.Length > 4096) ? docstr.Substring(0, 4096) + "\r\n[Выведены первые 4кб файла]" : docstr;
                form.SubjectBox.Text = generateDescription();
                if (form.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }
                using (FileStream reader = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // The full parse runs only after confirmation and fills the totals, quarter
                    // counts and counterparty data used by the headers. FileShare.ReadWrite allows
                    // opening a file another process has open for writing.
                    parser.parse(reader, null);
                }

                document = new CourierDocument(engine.getDBConnection(), engine);
                document.init(docType, code, version, internalFileName, form.SubjectBox.Text,
                    engine.LocalOrganization.Id, recipients[form.RcptBox.SelectedIndex].Id, "STORED");
                document.description = form.SubjectBox.Text.Trim();
                document.GUID = TextUtils.getGUIDNoDashes();
                XmlDocument xdoc = generateXmlContent();
                XmlNode docnode = document.getDocumentXmlNode(xdoc);
                // If the deals fall into more than one quarter, the user must confirm. Declining
                // throws RegularExceptionWithMessage at level INFO instead of returning false.
                // Each listed line shows a quarter and its deal count, with the word for "deal"
                // inflected by the number.
                if (parser.Quaters.Keys.Count > 1)
                {
                    string lst = "";
                    foreach (string k in parser.Quaters.Keys)
                    {
                        lst += k + ": " + parser.Quaters[k] + " " + TextUtils.getWordFlexyForNumber(parser.Quaters[k], "сдел", "ка", "ки", "ок") + "\r\n";
                    }
                    if (!CourierGUI.Instance.showWarningDlg("Внимание! В книге обнаружены сделки, принадлежащие к разным кварталам (иногда это допустимо):\r\n" + lst))
                        throw new RegularExceptionWithMessage("Импорт отменен пользователем", "INFO");

                }
                //ищем загруженную в прошлую дату версию книги за тот же квартал
                string q = "SELECT * FROM ${V_OUT_DOCS} WHERE DT_TYPE='Сверка' AND DOC_SENDER_ABN_ID=@param1 AND DOC_PURGED=0 AND DOC_STATE=@param2 AND DT_CODE=@param3";
                // Resolves the ${V_OUT_DOCS} placeholder before the query is wrapped.
                q = GenericArmFolders.resolveVariables(q);
                // The inner query is joined with the Квартал header so the outer filter can match
                // on it, and TOP(1) with DOC_ID DESC picks the most recently inserted match. The
                // parameters are the local organization, state STORED, this book's code and the
                // digest's quarter.
                q = "SELECT TOP(1) * FROM(" + CourierEngine.Instance.dbAdapter.joinDocHeadersToQuery(q, new string[] { "Квартал" }) + ") AS TTTTT WHERE [Квартал]=@param4 ORDER BY DOC_ID DESC";
                RennefenLogger.infoDevMode(q);
                previousBook = CourierDocument.getFromQuery<CourierDocument>(q,
                    CourierEngine.Instance.LocalOrganization.Id, "STORED", code, VypiskaComparer.getQuater(TextUtils.getValue(digest, "ДатаСчФПрод", "")));
                CourierDocument errorProtocol = null;
                if (previousBook != null)
                {
                    if (CourierGUI.Instance.showConfirmDlgYesNo("Обнаружена более ранняя версия импортированной книги за тот же период.\r\n" +
                        "Произвести сверку c книгой " + previousBook.filename + " от " + previousBook.createDate.Value.ToString("dd.MM.yyyy") + " ?"))
                    {
                        compareWithBook(previousBook);
                        // A protocol is prepared only when the user agreed to compare. It is
                        // inserted after the new book, so that it can refer to the book's Id.
                        errorProtocol = generateProtocol();
                    }
                }
                // The link to the previous book is set even if the comparison was declined, and
                // the new book takes over its relatedOriginalDocId.
                if (previousBook != null)
                {
                    document.relatedDocId = previousBook.Id;
                    document.relatedOriginalDocId = previousBook.relatedOriginalDocId;
                }
                document.insert();

                if (!document.insertDocContentXML(xdoc))
                    return false; //аварийное завершение
                document.update();
                document.addDocHistoryItem("INFO", "IMPORT", "Документ импортирован из файла " + filename);
                ICourierFilestore fs = CourierEngine.Instance.getFileStore();
                // Stores a copy of the source file under the internal name for the new document.
                fs.writeFileFromFS(document.Id, internalFileName, filename);

                /* вставка протокола */
                if (errorProtocol != null)
                    insertProtocol(errorProtocol);
                engine.getGUI().lastSelectedDocId = document.Id;
                importedDocs.Add(document);
                // Opens the purchase-book folder when code is КнигаПокупок, otherwise the
                // sales-book folder.
                CourierGUI.Instance.selectFolder(code == "КнигаПокупок" ? "STORED_POKUP" : "STORED_PRODAZH");
                return true;
            }
        }

        /// <summary>
        /// сопоставляет книгу с другой ранее загруженной книгой
        /// </summary>
        /// <param name="book"></param>
        protected void compareWithBook(CourierDocument book)
        {
            // Re-parses the stored book with a second parser and compares the header totals of the
            // two documents first. Only when those differ and the user agrees are the two parsers
            // compared in detail, with those lines appended to bookDiffs.
            RennefenLogger.info("Сравниваем книги...");
            KnigaSaxParser parser2 = getParser();
            using (Stream strm = book.getStream())
            {
                parser2.parse(strm, null);
                //проверяем только кол-во и сумму
                XmlDocument xdoc = this.generateXmlContent();
                XmlNode docnode = document.getDocumentXmlNode(xdoc);
                KnigaComparer comparer = new KnigaComparer();
                bookDiffs = comparer.compareHeaders(docnode, book.getDocumentXmlNode());
                if (bookDiffs.Count > 0)
                {
                    var msg = new StringBuilder("Обнаружены следующие расхождения на уровне итоговых величин:\r\n");
                    foreach (string s in bookDiffs) { msg.AppendLine(s); }
                    if (CourierGUI.Instance.showConfirmDlgYesNo(msg.ToString()
                        + "Провести более тщательное сравнение?"))
                    {
                        bookDiffs.AddRange(comparer.compare(this.parser, parser2));
                    }
                    msg = new StringBuilder("Обнаружены следующие расхождения на уровне контрагентов:\r\n");
                    foreach (string s in bookDiffs) { msg.AppendLine(s); }
                    CourierGUI.Instance.showMessage(msg.ToString()
                        + "Результаты сравнения будут добавлены в протокол импорта книги.");
                }
                else
                {
                    CourierGUI.Instance.showMessage("Расхождений не обнаружено.");
                }
            }
        }

        /// <summary>
        /// Builds a service document of code КнигаПротоколИмпорта without inserting it. It is
        /// addressed from and to the local organization and has a GUID-based file name that
        /// insertProtocol later replaces.
        /// </summary>
        CourierDocument generateProtocol()
        {
            CourierDocument protocol = new CourierDocument(engine.getDBConnection(), engine);
            protocol.init(this.docType, "КнигаПротоколИмпорта", "",
                "SVERKA_IMPORTLOG_" + TextUtils.getGUIDNoDashes() + ".xml",
                "Протокол импорта книги",
                engine.LocalOrganization.Id, engine.LocalOrganization.Id, "STORED");
            protocol.GUID = TextUtils.getGUIDNoDashes();
            protocol.isServiceMessage = true;
            return protocol;
        }

        /// <summary>
        /// если у нас есть парсер, надо перепарсить оригинальную книгу, иначе невозможно корректно сравнить контрагентов
        /// </summary>
        /// <returns></returns>
        protected virtual KnigaSaxParser getParser()
        {
            // The base returns no parser, so subclasses must override this for parseInputFile and
            // compareWithBook to work.
            return null;
        }

        /// <summary>
        /// Must run after document.insert, because it links the protocol to the new book's Id. It
        /// records the local organization as both sender and recipient, plus the book name,
        /// quarter, import date and per-quarter deal counts. When a previous book exists, its name,
        /// date and each difference are added as well. It then inserts the protocol, saves its
        /// headers and writes the XML to the file store as 1251-encoded bytes.
        /// </summary>
        void insertProtocol(CourierDocument protocol)
        {
            protocol.relatedDocId = document.Id;
            protocol.relatedOriginalDocId = document.relatedOriginalDocId;
            SverkaImportProtocolXmlDocument xdoc = new SverkaImportProtocolXmlDocument();
            AbonentInfo info = CourierEngine.Instance.LocalOrganization.getAbonentInfo();
            xdoc.Sender = info;
            xdoc.Recipient = info;
            XmlDocument xd = xdoc.generateXml();
            XmlNode xroot = xdoc.getSverkaNode();
            XmlUtil.setAttrValue(xroot, "ИмяКниги", this.document.filename);
            XmlUtil.setAttrValue(xroot, "Квартал", VypiskaComparer.getQuater(TextUtils.getValue(digest, "ДатаСчФПрод", "")));
            XmlUtil.setAttrValue(xroot, "ДатаИмпорта", document.createDate.Value.ToString("dd.MM.yyyy"));
            XmlElement periods = XmlUtil.AppendNode(xroot, "Периоды", null);
            foreach (string k in parser.Quaters.Keys)
            {
                XmlElement period = XmlUtil.AppendNode(periods, "Период", null);
                XmlUtil.setAttrValue(period, "Квартал", k);
                XmlUtil.setAttrValue(period, "КолСделок", parser.Quaters[k].ToString());
            }

            if (previousBook != null)
            {
                // ОтличияОтПредыдущей is added as an empty element; the differences go under the
                // sibling Книга element.
                XmlUtil.AppendNode(xroot, "ОтличияОтПредыдущей", null);
                XmlElement book = XmlUtil.AppendNode(xroot, "Книга", null);
                XmlUtil.setAttrValue(book, "ИмяКниги", previousBook.filename);
                XmlUtil.setAttrValue(book, "ДатаИмпорта", previousBook.createDate.Value.ToString("dd.MM.yyyy"));
                foreach (string err in this.bookDiffs)
                {
                    XmlUtil.AppendNode(book, "Различие", err);
                }
            }

            // The temporary GUID name is replaced with the protocol document's idFile before
            // insert.
            protocol.filename = xdoc.idFile + ".xml";
            protocol.insert();
            XmlDocument xmlDoc = protocol.generateXmlHeaders();
            XmlUtil.setAttrValue(protocol.getDocumentXmlNode(xmlDoc), "Источник", "IMPORTED");
            protocol.updateDocContentXML(xmlDoc);
            var protocolContent = XmlUtil.getXmlByteArray(xd, Encoding.GetEncoding(1251), false, " ");
            ICourierFilestore fs = CourierEngine.Instance.getFileStore();
            fs.writeFile(protocol.Id, protocol.filename, protocolContent);
        }

        /// <summary>
        /// Проверяет совпадение периода книги с указанным в форме
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="content"></param>
        protected virtual void checkFormat(string filename, byte[] content)
        {
            // If ExtraParams holds no period, there is nothing to compare. A mismatch only shows a
            // warning, and the import continues.
            if (string.IsNullOrWhiteSpace(ExtraParams))
                return;
            string quater = VypiskaComparer.getQuater(TextUtils.getValue(digest, "ДатаСчФПрод", ""));
            if (quater != ExtraParams)
            {
                CourierGUI.Instance.showWarningMessage("Период выбранной книги (определенный по первым сделкам) " + quater +
                    " не совпадает с периодом, указанным Вами: " + ExtraParams);
            }
        }

        protected override string generateInternalFileName(string filename) {
            // The internal name is the file name without its directory.
            return Path.GetFileName(filename);
        }

        /// <summary>
        /// переопределяется в наследниках, создает необходимый парсер
        /// </summary>
        /// <param name="filename"></param>
        protected virtual void parseInputFile(string filename)
        {
            parser = getParser();
            using (FileStream reader = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // The stream is closed after the digest is read; import opens the file again for
                // the full parse.
                digest = parser.getDigest(reader);
            }
        }

        /// <summary>
        /// Called both for the new book in import and again in compareWithBook. Each call builds
        /// fresh headers from the current document and parser.
        /// </summary>
        protected override XmlDocument generateXmlContent() {
            XmlDocument xmlDoc = document.generateXmlHeaders();
            XmlNode docnode = document.getDocumentXmlNode(xmlDoc);
            XmlUtil.setAttrValue(docnode, "Источник", "IMPORTED");
            addBookHeaders(docnode, parser);
            addExtraHeaders(docnode);
            return xmlDoc;
        }

        private void addBookHeaders(XmlNode docnode, KnigaSaxParser parser)
        {
            // en-US fixes a dot as the decimal separator, so a TotalSum of 1234.5 is written as
            // 1234.50.
            var cult = CultureInfo.GetCultureInfo("en-US");
            // The digest must contain НомКорр, while the quarter lookup below falls back to an
            // empty date string.
            XmlUtil.setAttrValue(docnode, "НомКорр", digest["НомКорр"]);
            XmlUtil.setAttrValue(docnode, "Квартал", VypiskaComparer.getQuater(TextUtils.getValue(digest, "ДатаСчФПрод", "")));
            XmlUtil.setAttrValue(docnode, "ВсегоСделок", parser.TotalDeals.ToString());
            XmlUtil.setAttrValue(docnode, "ВсегоСумма", parser.TotalSum.ToString("0.00", cult));
            XmlUtil.setAttrValue(docnode, "ВсегоКонтрагентов", parser.contragentData.Count.ToString());
            XmlUtil.setAttrValue(docnode, "ВсегоНДС", parser.TotalNDS.ToString("0.00", cult));
            XmlUtil.setAttrValue(docnode, "МинДата", parser.MinFoundDate.ToString("dd.MM.yyyy", cult));
            XmlUtil.setAttrValue(docnode, "МаксДата", parser.MaxFoundDate.ToString("dd.MM.yyyy", cult));
        }

        /// <summary>
        /// в наследниках может переопределяться для добавления специфичных заголовков
        /// </summary>
        protected virtual void addExtraHeaders(XmlNode docnode)
        {
        }

        public override bool isAvailableForAbonent(CourierAbonent abn, out string errorMessage) {
            errorMessage = "";
            // Only abonents of type СверкаКлиент may use this import; errorMessage is always
            // empty.
            return abn.type.Equals("СверкаКлиент");
        }

        public override bool isMultiFile() {
            return false;
        }

        protected override string getTargetAbonentsQuery() {
            // Limits the recipient list to the local organization's own record.
            return "ABN_ID=" + engine.LocalOrganization.Id;
        }

        protected virtual string generateDescription() {
            return "Книга покупок-продаж";
        }

        /// <summary>
        /// Empty, so no default recipient is preselected.
        /// </summary>
        protected override void chooseDefaultRecipient(ComboBox combo) {
        }

	}
}
