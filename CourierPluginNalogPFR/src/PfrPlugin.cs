/*
 * Plugins for the pension fund letter workflow in a document exchange client: a document plugin
 * for outgoing and incoming letters, a viewer for letter receipts, file filters for the
 * information import dialog, and an exchange plugin that applies incoming certificate registration
 * packages. The letter plugin decides which menu actions are enabled from the document's state,
 * direction and letter category, and builds replies through the create-document plugin registered
 * for "Письмо"/"письмо". Replies to retro-conversion letters are then signed and encrypted
 * automatically, and the original letter is archived. The parsing filters read a file's header
 * once in parse, and later calls use those cached values. The exchange plugin deserializes the
 * registration package, replaces certificates of known abonents in the database, and stores a
 * readable copy of the package as the document's XML content.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using System.Drawing;

using System.Windows.Forms;

using MelveLin.GUI;
using MelveLin.engine;
using MelveLin.pfr;
using MelveLin.transport;
using Courier.NET;
using Courier.NET.engine;
using Courier.NET.GUI;
using Courier.NET.DB;
using Courier.NET.standard_plugins.pfr;
using Excel = TcKs.MSOffice.Excel;

using MelveLin.util;
using System.Text.RegularExpressions;

namespace CourierPluginNalogPFR
{
    namespace standard_plugins.pfr
    {

        /// <summary>
        /// Плагин на такой документ как "Письмо"
        /// </summary>
        [CourierDocPluginAttribute]
        public class PfrMsgPlugin : Courier.NET.engine.DefaultDocumentPlugin
        {
            /// <summary>
            /// Not read anywhere in this class.
            /// </summary>
            private static bool? retro;
            /// <summary>
            /// Cache for IsAddOrigRetroSigns; null means the setting has not been read yet in this
            /// process.
            /// </summary>
            private static bool? singAtt;
            public static bool IsAddOrigRetroSigns
            {
                get
                {
                    // The PFRParams/AddOrigRetroSigns setting is read only on first access and
                    // then cached in a static field for every instance, so later changes to the
                    // setting take effect only after a restart. Any case of "true" counts as true;
                    // any other value counts as false.
                    if (singAtt == null)
                    {
                        if (((GenericArmEngine)(CourierEngine.Instance)).getSetting("PFRParams", "AddOrigRetroSigns").Equals("TRUE", StringComparison.OrdinalIgnoreCase))
                            singAtt = true;
                        else
                            singAtt = false;
                        return singAtt.Value;
                    }
                    else
                        return singAtt.Value;
                }
            }

            /// <summary>
            /// True only when the letter's "категорияПисьма" header equals "Ретроконверсия"
            /// exactly, with the same case.
            /// </summary>
            public static bool IsRetroConversionMsg(CourierDocument doc)
            {
                return doc.getXmlDocHeader(doc.getDocumentXmlNode(), "категорияПисьма").Equals("Ретроконверсия");
            }

            /// <summary>
            /// Разрешено ли вложение на этом документе?
            /// </summary>
            protected override bool isAttachAvailable()
            {
                // Attachments are always allowed at this level; isActionEnabled still blocks
                // ATTACH on retro-conversion letters.
                return true;
            }

            /// <summary>
            /// Выполнение вложения файла
            /// </summary>
            protected override void performAttachAction()
            {
                //открываем диалоговое окно, по умолчанию у нас открывается в директории с документами
                string filter = getAttFilter();
                // Returns null when the dialog is cancelled, and then nothing is attached.
                string fName = MelveLin.GUI.GenericArmGUI.showOpenFileDlg("Выберите файл для вложения", filter);
                if (fName != null) attachFile(fName);
            }
            protected virtual string getAttFilter()
            {
                // Filter string in the "label|patterns" form the file dialog expects; subclasses
                // can override it to widen or narrow the list.
                return "Все разрешенные документы|*.doc;*.docx;*.xls;*.xlsx;*.txt;*.rtf;*.odf;*.ods;*.pdf;*.jpg;*.jpeg;*.tiff;*.html;*.xml";
            }

            protected override bool isFileAttacheable(string file)
            {
                // The extra hook runs first, so a subclass can reject a file before the
                // report-file check runs.
                FileInfo fi = new FileInfo(file);
                if (!checkAttExtra(fi)) return false;
                // Wildcard name of a reporting file, for example "PFR-700-Y-2013-....xml" style
                // names; a match is case-insensitive.
                string pattern = RegExHelper.WildcardToRegex("PFR-*-*-*.xml");
                Regex r = new Regex(pattern, RegexOptions.IgnoreCase);
                // For a matching file, the user's choice in the warning dialog decides whether the
                // file is attached. Files that do not match are attached without a prompt.
                if (r.IsMatch(fi.Name))
                    return GenericArmGUI.getInstance().showWarningDlg("Вы пытаетесь добавить файл отчетности к документу Письмо!\r\nВ соответствии с требованиями СФР отправка файлов отчетности производится путем импорта через соответствующий пункт \"Импорт\" в программе. \r\nЕсли вы уверены в необходимости добавления отчетов к письму нажмите \"ОК\", иначе \"Отмена\"");
                return true;
            }
            /// <summary>
            /// Extension point for subclasses; the base version accepts every file.
            /// </summary>
            protected virtual bool checkAttExtra(FileInfo fi)
            {
                return true;
            }
            protected override void init()
            {
                // Letters start with format checking turned off and editing turned on.
                docType = "Письмо";
                //отключаем проверку замечаний по умолчанию
                isFormatCheckApplicable = false;
                isEditApplicable = true;
            }
            /// <summary>
            /// Определяет тип документа вложения, в зависимости от его расширения
            /// </summary>
            /// <param name="file">Путь к файлу с вложением</param>
            /// <returns>Строковый код типа документа</returns>
            protected override string getAttacmentDocType(string file)
            {
                // Every attachment gets the same type code, whatever its extension.
                return "письмоПриложение"; //по умолчанию
            }



            /// <summary>
            /// действия кнопок меню
            /// </summary>
            public override bool isActionEnabled(string actionName)
            {
                // State and extended state are joined before the search, so "ERROR" in either one
                // counts. For example, state "SENT" with extState "ERROR_SIGN" gives
                // "SENTERROR_SIGN", which marks the letter as failed.
                bool hasError = (this.document.state + this.document.extState).ToUpper().Contains("ERROR");
                // Replies are only offered for incoming documents with code "письмо"; an outgoing
                // letter or a receipt never qualifies.
                bool isLetter = this.document.isIncoming && this.document.Code == "письмо";
                bool isRetro = this.document.getHeader("категорияПисьма") == "Ретроконверсия";
                // REPLY is enabled for any error-free incoming letter, retro-conversion ones
                // included. isActionAdvertised is what hides it for retro-conversion letters.
                if (actionName == "REPLY")
                    return isLetter && !hasError;
                else if (actionName == "REPLY_RETRO_YES" || actionName == "REPLY_RETRO_NO")
                    return (isLetter && !hasError) && isRetro && !this.document.isArchived;
                else if (actionName == "DELETE_ATTACHMENT")
                {
                    // Attachments can only be removed from an ordinary letter that is still a
                    // draft or checked. Retro-conversion letters and any later state are excluded.
                    return this.document.Code == "письмо" && !isRetro
                        && (this.document.state.Equals("DRAFT") || this.document.state.Equals("CHECKED"));
                }
                else
                {
                    // Retro-conversion letters cannot be edited in these ways, so attaching,
                    // deleting and unsigning are turned off before the base rules are asked.
                    if ((actionName == "ATTACH" || actionName == "DELETE" || actionName == "UNSIGN") && isRetro)
                        return false;
                    return base.isActionEnabled(actionName);
                }
            }

            /// <summary>
            /// Controls whether an action is shown at all; it uses the same error and direction
            /// tests as isActionEnabled.
            /// </summary>
            public override bool isActionAdvertised(string actionName)
            {
                // Same "ERROR" test over the joined state and extended state as in
                // isActionEnabled.
                bool hasError = (document.state + document.extState).ToUpper().Contains("ERROR");
                bool isLetter = document.isIncoming && document.Code == "письмо";
                // Ordinary and retro-conversion letters show different reply actions: plain REPLY
                // for the first, the accept and reject pair for the second, and the pair is hidden
                // once the letter is archived.
                if (actionName == "REPLY")
                    return isLetter && !hasError && document.getHeader("категорияПисьма") != "Ретроконверсия";
                else if (actionName == "REPLY_RETRO_YES" || actionName == "REPLY_RETRO_NO")
                    return isLetter && !hasError && (document.getHeader("категорияПисьма") == "Ретроконверсия") && !document.isArchived;
                else
                    return base.isActionAdvertised(actionName);
            }


            /// <summary>
            /// Действия по подготовке и генерации ответа
            /// </summary>
            protected override int? performReplyAction()
            {
                // The create plugin is asked for with an empty third argument. The current letter
                // is set as originalDocument before createDoc, so the new letter is built as a
                // reply to it.
                ICreateDocPlugin cdp = this.engine.PluginsManager.getCreateDocPlugin("Письмо", "письмо", "");
                (cdp as DefaultCreateDocPlugin).originalDocument = this.document;
                // Returns the new document id, or null when creation did not complete.
                return cdp.createDoc("Письмо", "письмо", "");
            }
            /// <summary>
            /// Handles the accept and reject answers to a retro-conversion letter. Any other action
            /// string returns null at once, with no side effects.
            /// </summary>
            protected override int? performReplyRetro(string action)
            {
                // Stays null until a reply is actually created; every later step checks it.
                int? id = null;

                // Kept so the current folder can be reselected after the reply is processed.
                GenericArmGUI gi = CourierGUI.Instance;
                // Accepting and rejecting differ only in the IsRetroConvAccepted flag given to the
                // create plugin and in the history entry written on the original letter.
                if (action == "принятьРетроконверсию")
                {
                    // The plugin is cast to CreatePfrMsgPlugin to set the acceptance flag, so this
                    // path needs that plugin to be registered for "Письмо"/"письмо".
                    ICreateDocPlugin cdp = this.engine.PluginsManager
                        .getCreateDocPlugin("Письмо", "письмо", "");
                    (cdp as DefaultCreateDocPlugin).originalDocument = this.document;
                    (cdp as CreatePfrMsgPlugin).IsRetroConvAccepted = true;
                    // The history entry is written only when a reply document was created.
                    id = cdp.createDoc("Письмо", "письмо", "");
                    if (id != null)
                        this.document.addDocHistoryItem("INFO", "REPLY", "Ретроконверсия принята!");

                }
                else if (action == "отвергнутьРетроконверсию")
                {
                    // Same steps as the accept branch, but with the flag false and a warning-level
                    // history entry.
                    ICreateDocPlugin cdp = this.engine.PluginsManager
                        .getCreateDocPlugin("Письмо", "письмо", "");
                    (cdp as DefaultCreateDocPlugin).originalDocument = this.document;
                    (cdp as CreatePfrMsgPlugin).IsRetroConvAccepted = false;
                    // A null id means the reply was not created, so no history entry is written
                    // and no archiving follows.
                    id = cdp.createDoc("Письмо", "письмо", "");
                    if (id != null)
                        this.document.addDocHistoryItem("WARN", "REPLY", "Ретроконверсия отвергнута!");
                }
                else return null;
                // Tracks whether the original letter's archive flag was saved.
                bool res = false;
                // The reply is signed and encrypted first, then the original is marked archived
                // and saved. The archive step runs whatever autoSignMsg returns.
                if (id != null)
                {
                    // The reply's id is passed, not the original letter's.
                    autoSignMsg(id);
                    // Once archived, the original no longer shows or enables REPLY_RETRO_YES and
                    // REPLY_RETRO_NO.
                    document.isArchived = true;
                    res = document.update();
                }

                // Refreshes the folder the user was in, with the original letter selected, before
                // any message box is shown.
                gi.selectGUIFolder(gi.currentFolder.name, document.Id);
                // No archiving message is shown when no reply was created.
                if (id != null)//в случае ошибок плагин перебросит в другую папку и подготовки ответа не состоится
                {
                    if (res)
                    {
                        MessageBox.Show("Письмо " + this.document.filename + " перемещено в архив.", "Архивирование", MessageBoxButtons.OK);
                        this.document.addDocHistoryItem("INFO", "ARCHIVE", "Документ перемещен в архив");
                    }
                    else MessageBox.Show("Ошибка при архивировании письма " + this.document.filename + ".", "Архивирование", MessageBoxButtons.OK);
                }
                // The reply's id, or null when the user's choice produced no reply.
                return id;
            }


            /// <summary>
            /// Drives a new document through the SIGN and CRYPT actions of its own document plugin
            /// until it reaches CRYPTED. It returns false and opens the folder matching the state
            /// where it stopped: DRAFT when a signing action fails, SIGNING when the user stops
            /// after a signature was not added, SIGNED when encryption fails.
            /// </summary>
            private static bool autoSignMsg(int? docId)
            {
                GenericArmGUI gi = GenericArmGUI.getInstance();
                // The document is loaded fresh by DOC_ID and its plugin is reset, so the plugin
                // works on this document and not on a cached one.
                CourierDocument doc = CourierDocument.get<CourierDocument>("DOC_ID=@param1", docId);
                doc.resetDocPlugin();
                IDocumentPlugin dp = doc.getDocPlugin();
                //Список папок в которых есть документы
                string[] hotCntLst = null;
                // The list of folders whose counters need refreshing comes from the WIZARD action.
                // Any failure is ignored, and hotCntLst then stays null.
                try
                {
                    hotCntLst = GenericArmGUI.ActionList.getAction("WIZARD").UpdateHotCountFolders.ToArray();
                }
                catch { }

                // Each pass adds at least one signature through the SIGN action. The loop ends
                // when the state reaches SIGNED or already CRYPTED.
                while (doc.state != "SIGNED" && doc.state != "CRYPTED")
                {
                    //Перед вызовом очищаем контекст документов
                    int signNum = doc.getSignatures(false, false).Count;
                    // The multi-document context is cleared so the SIGN action works on this
                    // single document only.
                    if (((IGenericDocPlugin)dp).multiDocContext != null) ((IGenericDocPlugin)dp).multiDocContext.Clear();
                    // The SIGN action reported failure, so the document is left as a draft for
                    // manual work.
                    if (!((IGenericArmDocumentPlugin)dp).performAction("SIGN", "", new object[] { }))
                    {
                        gi.MainFoldersTree.refreshHotCount(hotCntLst);
                        gi.selectGUIFolder("DRAFT", docId);
                        return false;
                    }
                    // The action reported success but no signature was added. If the user declines
                    // to stop, the loop calls SIGN again.
                    if (signNum == doc.getSignatures(false, false).Count)
                    {
                        //Бывает когда вместо формы подписи показывается ошибка
                        if (gi.showWarningDlg(
                            "Скорее всего полномочий Ваших личных сертификатов недостаточно для создания полного набора ЭП.\r\n" +
                            "Прекратить автоматическое формирование ЭП (дальнейшие операции Вам придется выполнить вручную)?"))
                        {
                            gi.MainFoldersTree.refreshHotCount(hotCntLst);
                            gi.selectGUIFolder("SIGNING", docId);
                            return false;
                        }
                    }
                }
                // After signing, the plugin is created again so the CRYPT action sees the
                // document's new state.
                doc.resetDocPlugin();
                dp = doc.getDocPlugin();
                // Repeats CRYPT until the state becomes CRYPTED. A failed action leaves the
                // document in SIGNED.
                while (doc.state != "CRYPTED")
                {
                    if (!((IGenericArmDocumentPlugin)dp).performAction("CRYPT", "", new object[] { }))
                    {
                        gi.MainFoldersTree.refreshHotCount(hotCntLst);
                        gi.selectGUIFolder("SIGNED", docId);
                        return false;
                    }
                }
                // Resets the plugin again so later callers get one matching the final state.
                doc.resetDocPlugin();
                gi.MainFoldersTree.refreshHotCount(hotCntLst);
                return true;
            }
        }

        /// <summary>
        /// Viewer for letter receipts; it shows the receipt through the XSLT print form with extra
        /// processing details added.
        /// </summary>
        [CourierDocPluginAttribute]
        public class PfrMsgQuittanceEditPlugin : Courier.NET.engine.DefaultEditDocPlugin{
            /// <summary>
            /// Builds the preview XML, transforms it through XsltDocTransformer, and opens view.htm
            /// from GenericArmEngine.TempPath in a modal browser window.
            /// </summary>
            public override void view()
            {
                using (ViewDocForm viewFrm = new ViewDocForm())
                {
                    viewFrm.Text = "Просмотр документа " + document.filename + " " + document.description;
                    // The preview XML already includes the date, direction and status attributes
                    // added by the override below.
                    XmlDocument xd = getPreviewDocXMLContent();
                    //применяем стиль
                    if (!XsltDocTransformer.transformDocument(xd.InnerXml, document, false))
                    {
                        MessageBox.Show("Не удалось отобразить печатную форму  (см. лог)!");
                        return;
                    }
                    GenericArmGUI.navigate(viewFrm.WebBrowser, "file://" + GenericArmEngine.TempPath + "/view.htm");
                    viewFrm.ShowDialog();
                }

            }
            /// <summary>
            /// Adds attributes to the first "Инфо" element of the base preview XML: creation and
            /// sending times, direction and readable status texts.
            /// </summary>
            protected override XmlDocument getPreviewDocXMLContent()
            {
                XmlDocument xd = base.getPreviewDocXMLContent();
                // Any failure, such as a missing "Инфо" or "Отправитель" element, returns the XML
                // with whatever attributes were already set.
                try
                {
                    // Dates are written only when present; both use the dd.MM.yyyy HH:mm:ss
                    // format.
                    if (document.createDate != null)
                        XmlUtil.setAttrValue(xd.GetElementsByTagName("Инфо")[0], "ДатаСоздания",
                            ((DateTime)document.createDate).ToString("dd.MM.yyyy HH:mm:ss"));
                    if (document.transferDate != null)
                        XmlUtil.setAttrValue(xd.GetElementsByTagName("Инфо")[0], "ДатаОтправки",
                            ((DateTime)document.transferDate).ToString("dd.MM.yyyy HH:mm:ss"));

                    // Direction is decided by the length of the sender's "Код" attribute. A
                    // 14-character code gives "Исходящий" and any other length gives "Входящий";
                    // for example, a 12-character code is treated as incoming.
                    if (xd.GetElementsByTagName("Отправитель")[0].Attributes["Код"].Value.Length == 14)
                        XmlUtil.setAttrValue(xd.GetElementsByTagName("Инфо")[0], "Направление", "Исходящий");
                    else
                        XmlUtil.setAttrValue(xd.GetElementsByTagName("Инфо")[0], "Направление", "Входящий");

                    string state = document.state;
                    string extState = document.extState;
                    // The readable status always comes from VerbosePfrDocStatePlugin.
                    XmlUtil.setAttrValue(xd.GetElementsByTagName("Инфо")[0], "СтатусОбработки",
                        VerbosePfrDocStatePlugin.verboseState(document));
                    // The extra status attribute is added only when the document has an extended
                    // state.
                    if (!String.IsNullOrEmpty(extState))
                        XmlUtil.setAttrValue(xd.GetElementsByTagName("Инфо")[0], "ДопСтатусОбработки",
                            VerbosePfrExtDocStatePlugin.verboseExtState(document));
                    return xd;
                }
                catch { return xd; }
            }



            protected override void init()
            {
                docType = "Письмо";
                code = "письмоКвитанция";
            }
        }

        /// <summary>
        /// класс, который определяет, какие файлы показываются в диалоги Импорт файла сведений по шоб могло быть
        /// так как всякие разные пфровские РСВ, ДСВ и тд
        /// </summary>
        public class PFRParsingFilterPlugin : DefaultFileParsingFilter
        {
            /// <summary>
            /// Header of the last XML file passed to parse; the subclasses' content checks read it.
            /// </summary>
            protected PFRFileParser header = null;
            public PFRParsingFilterPlugin()
            {


            }
            public const string SVED_ALL = "сведения";
            public const string SVED_ISZL1997 = "ИСЗЛ1997";
            public const string SVED_ISZL2001 = "ИСЗЛ2001";
            public const string SVED_ISZL2002 = "ИСЗЛ2002";
            public const string SVED_DSV1 = "ДСВ-1";
            public const string SVED_DSV3 = "ДСВ-3";
            public const string SVED_RSV = "РСВ";
            public const string SVED_RSV2014 = "РСВ_2014";
            public const string SVED_ISZL2010 = "ИСЗЛ2010";
            public const string SVED_ISZLPens = "ИСЗЛПенсия";

            /// <summary>
            /// Always returns true, so every file is listed. Only ".XML" names (checked after
            /// upper-casing) are read for header columns.
            /// </summary>
            public override bool parse(string fullpath)
            {
                // The columns are cleared before the extension check, so a non-XML file shows
                // empty columns. Such a file does not replace the header field, which keeps the
                // previous XML file's header.
                this.headers.Clear();
                this.fullPath = fullpath;
                string name = Path.GetFileName(fullPath).ToUpper();
                if (!name.EndsWith(".XML"))
                {
                    return true;
                }
                // The whole header is parsed here once; the column values below and the later
                // suitability checks read this object.
                header = new PFRFileParser(fullpath, null);

                headers.Add("Отч.период", header.ReadableReportPeriod);
                headers.Add("Ном.корр.", header.corrNumber);
                headers.Add("Тип сведений", header.Description);
                headers.Add("Тип документа", header.docType);
                headers.Add("Форма документа", header.docForm);
                headers.Add("Регистр. номер", header.regNumber);
                return true;
            }
            public override string getFileDialogTitle()
            {
                return "Выберите файл сведений:";
            }
            public override string getOnlineHelpPage()
            {
                return "pfr_import.htm";
            }
            public override string getItemIconName()
            {
                // No icon is returned until a file has been parsed.
                if (fullPath == null) return "";
                return "pfr.png";
            }
            public override int getReportYear()
            {
                int year = 0;
                // An unparseable or missing reporting year becomes 0.
                try { year = int.Parse(header.reportingYear); }
                catch { }
                return year;
            }
            public string docTypeFilter { get; set; }
            public override bool isContentSuitable()
            {
                return base.isContentSuitable();
            }

            public override string[] getExtraColumnNames()
            {
                return new string[] { "Отч.период", "Ном.корр.", "Тип сведений", "Регистр. номер" };
            }

            /// <summary>
            /// Keeps the prototype as this filter's default font. The shared italic and strikeout
            /// fonts are built only from the first prototype ever passed, and all filters then
            /// reuse them.
            /// </summary>
            public override void setItemFontPrototype(Font prototype)
            {
                this.defaultFont = prototype;
                if (DefaultFileParsingFilter.italicFont == null)
                    DefaultFileParsingFilter.italicFont = new Font(prototype, FontStyle.Italic);
                if (DefaultFileParsingFilter.strikeoutFont == null)
                    DefaultFileParsingFilter.strikeoutFont = new Font(prototype, FontStyle.Strikeout);
            }
            /// <summary>
            /// Returns null (the default font) unless already-imported files are to be struck out.
            /// In that mode it returns the strikeout font for a file that was already sent.
            /// </summary>
            public override Font getItemFont()
            {
                try
                {
                    if (!strikeoutAlreadyImported)
                        return null;

                    // The name is compared upper-cased, so this relies on stored file names being
                    // upper case.
                    string name = Path.GetFileName(fullPath).ToUpper();
                    // A file counts as already sent when some document of the local organization
                    // that is not purged and not REJECTED has that name, either as its own file
                    // name or as an attachment's. The outer join keeps documents with no
                    // attachments in the count.
                    int docCounter = DBHelper.executeScalar<int>(@"select count(*) from DOCS 
                    left outer join DOC_ATTACHMENTS on ATT_DOC_ID=DOC_ID
                    where DOC_PURGED=0 and DOC_EXT_STATE!='REJECTED'
                    and (ATT_FILENAME=@param1 or DOC_FILENAME=@param1) AND DOC_SENDER_ABN_ID=@param2 ",
                        name, CourierEngine.Instance.LocalOrganization.Id);
                    // Any count above zero strikes out the item; for example, two earlier
                    // documents with the same name also give strikeout.
                    return docCounter == 0 ? null : strikeoutFont;
                }
                catch { }
                // Reached only when the query throws, so a database error shows the item normally.
                return null;
            }


        }

        /// <summary>
        /// Класс, который определяет, какие файлы показываются в диалоге Импорт файла сведений 
        /// для РСВ и ИСЗЛ2010-2013гг
        /// так как всякие разные пфровские РСВ, ДСВ и тд
        /// </summary>
        public class PFRRSVParsingFilter : PFRParsingFilterPlugin
        {
            /// <summary>
            /// Accepts only reports for years before 2014, unless the IgnoreYearForOldDocs setting
            /// is on. A year that cannot be parsed is read as 0 and passes the year test.
            /// </summary>
            public override bool isContentSuitable()
            {
                int year = 0;
                bool ignoreYear = ((GenericArmEngine)(CourierEngine.Instance)).getBoolSetting("PFRParams", "IgnoreYearForOldDocs", false);
                int.TryParse(header.reportingYear, out year);
                // Early exit: for example, reportingYear "2014" with the setting off is rejected
                // before the document type is looked at.
                if (year >= 2014 && !ignoreYear)
                    return false;
                // Root node names of the contribution calculation forms that this dialog accepts.
                bool isRsv = header.docRootNode == "РАСЧЕТ_ПО_СТРАХОВЫМ_ВЗНОСАМ_НА_ОПС_И_ОМС_ПЛАТЕЛЬЩИКАМИ_СВ_ПРОИЗВОДЯЩИМИ_ВЫПЛАТЫ_ФЛ_НАЧИНАЯ_С_2012_ГОДА"
                    || header.docRootNode == "РАСЧЕТ_ПО_СТРАХОВЫМ_ВЗНОСАМ_НА_ОПС_И_ОМС_ПЛАТЕЛЬЩИКАМИ_СВ_ПРОИЗВОДЯЩИМИ_ВЫПЛАТЫ_ФЛ_НАЧИНАЯ_С_2013_ГОДА"
                    || header.docRootNode == "РАСЧЕТ_ПО_СТРАХОВЫМ_ВЗНОСАМ_НА_ОПС_И_ОМС_ПЛАТЕЛЬЩИКАМИ_ПРОИЗВОДЯЩИМИ_ВЫПЛАТЫ_ФЛ"
                    || header.docRootNode == "РАСЧЕТ_ПО_СТРАХОВЫМ_ВЗНОСАМ_НА_ОПС_И_ОМС_ПЛАТЕЛЬЩИКАМИ_НЕ_ПРОИЗВОДЯЩИМИ_ВЫПЛАТЫ_ФЛ"
                    || header.docRootNode == "РАСЧЕТ_ПО_СТРАХОВЫМ_ВЗНОСАМ_НА_ОПС_И_ОМС_ГЛАВАМИ_КФХ"
                    || header.docRootNode == "РАСЧЕТ_ПО_ВЗНОСАМ_НА_ДОПОЛНИТЕЛЬНОЕ_СОЦИАЛЬНОЕ_ОБЕСПЕЧЕНИЕ";

                // The form check applies only to
                // "СВЕДЕНИЯ_О_СТРАХОВЫХ_ВЗНОСАХ_И_СТРАХОВОМ_СТАЖЕ_ЗЛ", because && binds tighter
                // than ||, so that type passes only as forms СЗВ-6-1 to СЗВ-6-4. The final "year <
                // 2014 | ignoreYear" is evaluated as a whole and then joined with &&. For example,
                // "пачкаСВВ" with year 2013 passes to the base check.
                if ((isRsv || header.docType.Equals("СВЕДЕНИЯ_О_СУММЕ_ВЫПЛАТ_О_СТРАХОВЫХ_ВЗНОСАХ_И_СТРАХОВОМ_СТАЖЕ_ЗЛ")
                    || header.docType.Equals("ОПИСЬ_СВЕДЕНИЙ_ПЕРЕДАВАЕМЫХ_СТРАХОВАТЕЛЕМ")
                    || header.docType.Equals("пачкаСВВ")
                    || header.docType.Equals("СВЕДЕНИЯ_О_СУММЕ_ВЫПЛАТ_И_ВОЗНАГРАЖДЕНИЙ")
                    || header.docType.Equals("СВЕДЕНИЯ_О_СТРАХОВЫХ_ВЗНОСАХ_И_СТРАХОВОМ_СТАЖЕ_ЗЛ") && (header.docForm.Equals("СЗВ-6-1")
                     || header.docForm.Equals("СЗВ-6-2") || header.docForm.Equals("СЗВ-6-3") || header.docForm.Equals("СЗВ-6-4")))
                    && year < 2014 | ignoreYear)
                    return base.isContentSuitable();
                else if (header.docType.Equals("РАСЧЕТ_ПО_ВЗНОСАМ_ПО_ДОПОЛНИТЕЛЬНОМУ_ТАРИФУ_ЛЭВС") && year == 2010 | ignoreYear)
                    return base.isContentSuitable();
                return false;
            }
            public override string getFileDialogTitle()
            {
                return "Импорт сведений РСВ и ИС ЗЛ 2010-2013гг";
            }
        }

        /// <summary>
        /// класс, который определяет, какие файлы показываются в диалоге "Импорт файла сведений" 
        /// для ДСВ-3
        /// так как всякие разные пфровские РСВ, ДСВ и тд
        /// </summary>
        public class PFRDSV3ParsingFilter : PFRParsingFilterPlugin
        {
            public override bool isContentSuitable()
            {
                // Only the employer DSV register is listed; every other document type is rejected
                // before the base check.
                if (header.docType.Equals("РЕЕСТР_ДСВ_РАБОТОДАТЕЛЬ"))
                    return base.isContentSuitable();
                return false;
            }
            public override string getFileDialogTitle()
            {
                return "Выберите файл сведений ДСВ-3:";
            }
        }


        /// <summary>
        /// Класс обменщик "Регистрационная информация"
        /// </summary>
        [CourierDocPlugin]
        public class UdcRegInfoExchangePlugin : PfrMsgExchangePlugin
        {
            /// <summary>
            /// Handles registration packages. Their receipts use the "регистрацияКвитанция"
            /// transaction type, and unknown certificates are not handled.
            /// </summary>
            protected override void init()
            {
                docType = "РегистрацияСертификатов";
                code = "регистрация";
                confTransactionType = "регистрацияКвитанция";
                isHandlingUnknownCertificatesAllowed = false;
            }
            /// <summary>
            /// Only the unit of type "регистрационнаяИнформация" is treated as the package's main
            /// document.
            /// </summary>
            protected override bool isMainIncomingDocument(UniFormDocument uniDoc)
            {
                return uniDoc.DocType == "регистрационнаяИнформация";
            }
            /// <summary>
            /// Always returns null, so an unknown certificate is never registered from the package
            /// itself.
            /// </summary>
            protected override CourierCert handleUnknownCertificate(System.Security.Cryptography.X509Certificates.X509Certificate2 cert, CourierAbonent sender)
            {
                return null;
            }
            /// <summary>
            /// A receipt is always sent back for these packages.
            /// </summary>
            protected override bool isConfirmNeeded(UniFormatContainer container) { return true; }

            public override bool processIncoming(UniFormatContainer container)
            {
                // The base processing runs first, and the readable copy of the package is then
                // stored as the document's content. addXmlHeaders runs even when the base returns
                // false.
                bool res = base.processIncoming(container);
                addXmlHeaders(container);
                return res;
            }
            protected override void processIncomingUniDoc(UniFormDocument uniDoc, bool isMainDoc)
            {
                RennefenLogger.info("Обработка документа " + uniDoc.DocFileName + ", тип " + uniDoc.DocType); ;
                base.processIncomingUniDoc(uniDoc, isMainDoc);

                // Only the main document's content updates the database; other units just go
                // through the base handling.
                if (isMainDoc)
                {
                    RennefenLogger.info("===Обработка пакета регистрации сертификатов===");

                    RegInfoDocument regDoc = XmlUtil.deserialize<RegInfoDocument>(uniDoc.DocContent);
                    // Subjects are handled one at a time, so an error or unknown abonent in one
                    // subject only skips that subject.
                    foreach (регистрационнаяИнформацияСубъект subject in regDoc.списокСубъектов)
                    {
                        RennefenLogger.info("Обновление данных субъекта [" + subject.типСубъекта.ToString() + "] [" + subject.идентификаторСубъекта + "] [" + subject.имя + "]");

                        // Only these three subject types are updated; any other type gets a
                        // warning and is skipped.
                        if (subject.типСубъекта == ТипСубъекта.ОрганПФР || subject.типСубъекта == ТипСубъекта.Провайдер
                            || subject.типСубъекта == ТипСубъекта.АбонентСЭД)
                        {
                            // The subject's identifier is matched against the abonent code in the
                            // database.
                            CourierAbonent CA = CourierAbonent.get<CourierAbonent>("ABN_CODE=@param1", subject.идентификаторСубъекта);
                            if (CA != null)
                            {
                                try
                                {
                                    // An exception here is shown to the user. The certificates
                                    // already inserted for this subject before the error stay in
                                    // place.
                                    updateRegInfo(subject, CA);
                                }
                                catch (Exception x)
                                {
                                    GenericArmGUI.getInstance().showErrorMessage("Ошибка обновления регистрационной информации " + CA.Name + ", данные будут игнорированы!", x);
                                }
                            }
                            else
                            {
                                GenericArmGUI.getInstance().showWarningMessage("Не нашли в БД абонента с идентификатором " + subject.идентификаторСубъекта + "!\r\nРегистрационная информация обновлена не будет.");
                            }
                        }
                        else
                        {
                            GenericArmGUI.getInstance().showWarningMessage("Для типа субъекта [" + subject.типСубъекта.ToString() + "] обновление информации не предусмотрено!\r\nРегистрационная информация обновлена не будет.");
                        }
                    }
                }
            }

            /// <summary>
            /// Returns defVal when the key is absent, so missing subject fields become empty
            /// strings.
            /// </summary>
            protected string getSafeValue(Dictionary<string, string> map, string key, string defVal)
            {
                string val;
                return map.TryGetValue(key, out val) ? val : defVal;
            }

            /// <summary>
            /// Builds a CourierCert from a Base64 DER certificate: raw bytes, validity dates, owner
            /// fields from the subject name, and thumbprint. Invalid Base64 throws FormatException.
            /// </summary>
            private CourierCert getCert(string certStr)
            {
                System.Security.Cryptography.X509Certificates.X509Certificate2 cert =
                       new System.Security.Cryptography.X509Certificates.X509Certificate2(
                       Convert.FromBase64String(certStr));

                CourierCert pluginCert = new CourierCert();
                pluginCert.CertFile = cert.RawData;
                // The dates come from the certificate's string forms, which use local culture and
                // time, and are parsed back with DateTime.Parse.
                pluginCert.EndDate = DateTime.Parse(cert.GetExpirationDateString());

                // The subject name is split into a field map. Company and e-mail come from O and
                // E, and the owner's name is built by ASN1Parser.getName.
                Dictionary<string, string> res = ASN1Parser.parse(cert.Subject);
                pluginCert.OwnerCompany = getSafeValue(res, "O", "");
                pluginCert.OwnerEmail = getSafeValue(res, "E", "");
                pluginCert.OwnerFIO = ASN1Parser.getName(res);
                // The position is taken from T; when T is missing or empty, OU is used.
                string str = getSafeValue(res, "T", "");
                if (String.IsNullOrEmpty(str))
                    str = getSafeValue(res, "OU", "");

                pluginCert.OwnerPosition = str;
                pluginCert.RevokeDate = null;
                pluginCert.StartDate = DateTime.Parse(cert.GetEffectiveDateString());
                pluginCert.Thumbprint = cert.Thumbprint;

                return pluginCert;
            }

            /// <summary>
            /// Replaces the certificates of the abonent's default user with the ones listed for
            /// this subject, and shows the user one message summing them all up.
            /// </summary>
            protected void updateRegInfo(регистрационнаяИнформацияСубъект subject, CourierAbonent abn)
            {
                CourierUser CU = abn.getDefaultUser();
                string msg = "Обновлены регистрационные данные абонента " + subject.имя + ":\r\n";
                foreach (регистрационнаяИнформацияСубъектСписокСертификатов list in subject.списокСертификатов)
                {
                    foreach (регистрационнаяИнформацияСубъектСписокСертификатовСертификат cert in list.сертификат)
                    {
                        CourierCert pluginCert = getCert(cert.Value);

                        // The certificate's "активный" flag decides whether it is marked for
                        // encryption.
                        pluginCert.IsForEncryption = cert.активный;

                        // The signer type of the whole list is mapped to a signing right. An
                        // unknown value throws, which stops the rest of this subject's
                        // certificates.
                        CourierSignRight csr = CourierEngine.Instance.SignRights.getRightForString(list.типПодписанта.ToString());
                        if (csr == null)
                            throw new Exception("Не удалось определить тип подписи. Неизвестное значение: [" + list.типПодписанта.ToString() + "]");
                        pluginCert.SignRights = csr.Flag;

                        // Certificates are owned by the abonent's default user, not by the abonent
                        // record.
                        pluginCert.UserId = CU.Id;
                        //Сначала удалим этот сертификат чтобы каша не была
                        DBHelper.executeScalar<Int32?>(@"DELETE FROM CERTIFICATES WHERE CERT_USER_ID=@param1 AND CERT_SIGN_STAMP=@param2",
                            CU.Id, pluginCert.Thumbprint);
                        pluginCert.insert();
                        RennefenLogger.info("Добавили сертификат " + pluginCert.OwnerFIO + " " + pluginCert.Thumbprint + " активный: " + cert.активный.ToString());
                        msg += "Добавлен сертификат на имя: " + pluginCert.OwnerFIO +
                            "\r\nСрок действия: с " + ((DateTime)pluginCert.StartDate).ToString("dd.MM.yyyy") +
                            " по " + ((DateTime)pluginCert.EndDate).ToString("dd.MM.yyyy") + ", отпечаток:" + pluginCert.Thumbprint + "\r\n";
                    }
                }
                // Shown once per subject, after all its certificates are stored.
                GenericArmGUI.getInstance().showMessage(msg);
            }

            //Генерируем сообщение о квитировании
            protected override byte[] generateConfirmationContent(byte[] msgDescr)
            {

                // The receipt body holds the current local time, in ISO-like format without zone,
                // and the document's GUID. The incoming description bytes are not used.
                XmlDocument descr = new XmlDocument();
                descr.LoadXml("<подтверждениеПолучения><датаВремяПолучения>" + String.Format("{0:yyyy-MM-ddTHH:mm:ss}", DateTime.Now) +
                    "</датаВремяПолучения><идентификаторДокумента>" + document.GUID + "</идентификаторДокумента></подтверждениеПолучения>");

                MemoryStream descrStream = new MemoryStream();
                XmlWriterSettings ws = new XmlWriterSettings();
                ws.OmitXmlDeclaration = false;
                // Code page 1251 is set on the writer, and the XML declaration is kept so the
                // receiver can see the encoding.
                ws.Encoding = Encoding.GetEncoding(1251);
                XmlWriter w = XmlWriter.Create(descrStream, ws);
                descr.WriteTo(w);
                // Flushing is needed before ToArray, or the buffered output would be missing from
                // the returned bytes.
                w.Flush();

                return descrStream.ToArray();
            }
            protected override void updateOriginalDocState()
            {
                //Ничего не делаем - так как статус квитирующего документа не изменяется!
            }

            /// <summary>
            /// Stores a readable copy of the registration package as the document's XML content.
            /// Dates are reformatted, and each Base64 certificate is replaced by its owner,
            /// thumbprint and validity dates.
            /// </summary>
            private void addXmlHeaders(UniFormatContainer container)
            {
                // Loads the first unit of type "регистрационнаяИнформация" from the container.
                MemoryStream docCont = new MemoryStream(container.Docs.Find(
                    d => d.DocType == "регистрационнаяИнформация").DocContent);
                XmlDocument xd = new XmlDocument();
                xd.Load(docCont);

                // New header XML is generated from the document, and the package copy is added
                // under a "Содержимое" element inside the document node.
                XmlDocument doc = document.generateXmlHeaders();
                XmlNode docTmp = document.getDocumentXmlNode(doc);
                XmlNode docCont1 = doc.CreateElement("Содержимое");

                //Формат даты в БД
                XmlNode dat = xd.SelectSingleNode("/регистрационнаяИнформация/датаВремяФормирования");
                // The ISO timestamp is rewritten in the dd.MM.yyyy HH:mm:ss format used in the
                // database.
                dat.InnerText = DateTime.Parse(dat.InnerText).ToString("dd.MM.yyyy HH:mm:ss");
                //Формат сертификата в БД
                foreach (XmlNode subject in xd.SelectNodes("/регистрационнаяИнформация/списокСубъектов/субъект"))
                {
                    // Each certificate is decoded with getCert only to read its details; nothing
                    // is written to the database here.
                    foreach (XmlNode cert in subject.SelectNodes("списокСертификатов/сертификат"))
                    {
                        CourierCert pluginCert = getCert(cert.InnerText);

                        //Замена Base64 сертификата на нормальный ФИО владельца, дата окончания, отпечаток
                        cert.InnerText = "";
                        XmlNode son = xd.CreateElement("ФИО");
                        son.InnerText = pluginCert.OwnerFIO;
                        cert.AppendChild(son);
                        son = xd.CreateElement("Отпечаток");
                        son.InnerText = pluginCert.Thumbprint;
                        cert.AppendChild(son);
                        son = xd.CreateElement("датаНачала");
                        // Empty date elements are still added when a date is missing, so each
                        // certificate always has the same four children.
                        if (pluginCert.StartDate != null)
                            son.InnerText = ((DateTime)pluginCert.StartDate).ToString("dd.MM.yyyy HH:mm:ss");
                        cert.AppendChild(son);
                        son = xd.CreateElement("датаКонца");
                        if (pluginCert.EndDate != null)
                            son.InnerText = ((DateTime)pluginCert.EndDate).ToString("dd.MM.yyyy HH:mm:ss");
                        cert.AppendChild(son);
                    }
                }

                // The package root is imported into the header document, because nodes cannot move
                // between XmlDocument instances.
                docCont1.AppendChild(doc.ImportNode((XmlNode)xd.DocumentElement, true));
                docTmp.AppendChild(docCont1);

                // The receipt date header is added only when the exchange recorded one.
                if (this.receiptDate != null)
                {
                    document.addXmlDocHeader(document.getDocumentXmlNode(doc),
                        "датаВремяПоступления",
                        ((DateTime)this.receiptDate).ToString("dd.MM.yyyy HH:mm:ss"), true);
                }
                // Saves the assembled XML as the document's content.
                document.updateDocContentXML(doc);
            }

            /// <summary>
            /// Проверяет полномочия ЭП
            /// </summary>
            protected override void checkSignFlags(UniFormDocument uniDoc, bool isMainDoc)
            {
                // Bit 4, value 16, must be set in the signature's rights flags. For example, flags
                // 18 (binary 10010) pass and flags 15 (binary 01111) throw.
                int flag = (1 << 4);
                if ((uniDoc.SignRightFlags & flag) != flag)
                    throw new Exception("Полномочий ЭП (флаги " + uniDoc.SignRightFlags + ") под документом " + uniDoc.DocFileName + " GUID=" + uniDoc.DocGUID + " недостаточно!");
            }
        }

  
    }
}
