/*
 * Document plugin for the "СведенияПФР" document type. It lets users attach files, keeps a
 * descriptor file in the file store and the document's content XML in step with the attachment
 * list, and runs the document's check plugin. Adding or deleting an attachment regenerates the
 * descriptor through generateDescriptor and adds or removes a matching файл node in the content
 * XML. Adding also drops a CHECKED document back to DRAFT. Attachment names matching PFR-*-*-*.xml
 * are treated as formalized: they get a type from PFRFileParser and trigger a warning when picked
 * in the attach dialog. Action availability depends on a cached CheckXML setting, and editing is
 * blocked entirely.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml;
using MelveLin.GUI;
using MelveLin.pfr;
using MelveLin.transport;
using MelveLin.util;
using Courier.NET;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.Utils;
using CourierPluginNalogPFR.standard_plugins.pfr;

namespace Courier.NET.standard_plugins.pfr
{
    /// <summary>
    /// init sets docType to DOCTYPE_SVEDPFR, and the overrides below change attachment handling,
    /// action availability and checking of the base DefaultDocumentPlugin for that type.
    /// </summary>
    [CourierDocPlugin]
    public class PfrDocPlugin : DefaultDocumentPlugin
    {
        /// <summary>
        /// Cache behind isNoFlkMode: it is null until the first read and then keeps that value, and
        /// nothing shown resets it, so later changes to the CheckXML setting are not seen by this
        /// class.
        /// </summary>
        private static bool? noFlkMode = null;

        /// <summary>
        /// True only when the engine setting CheckXML/enabled equals "false" in any letter case, so
        /// values such as "true" or "False " give false; CourierEngine.Instance is cast to
        /// GenericArmEngine, so a different engine type makes the cast throw.
        /// </summary>
        public static bool isNoFlkMode
        {
            get
            {
                if (noFlkMode == null)
                    noFlkMode = ((MelveLin.engine.GenericArmEngine)CourierEngine.Instance).getSetting("CheckXML", "enabled").Equals("false", StringComparison.OrdinalIgnoreCase);
                return noFlkMode.Value;
            }
        }

        /// <summary>
        /// Public string constants for document types, codes, versions and recipient type; in the
        /// shown code DOCTYPE_SVEDPFR is used by init and DOCTYPE_LETTER_PFR by
        /// PfrMessageSignDocPlugin.
        /// </summary>
        public const string DOCTYPE_SVEDPFR = "СведенияПФР";

        public const string DOCTYPE_LETTER_PFR = "Письмо";

        public const string DOCTYPE_UTOCHNENIE_PLAT = "УточнениеПлатежей";

        public const string DOCCODE_SVEDENIA = "сведения";

        public const string DOCVERSION_MSGSIOZP = "СИОЗП";

        public const string DOCVERSION_MSGSIORUN = "СИоРУН";

        public const string VERSION_ZPED = "ЗПЭД";

        public const string VERSION_UPUP = "УПУП";

        public const string VERSION_UPRUP = "УПРУП";

        public const string RECIPIENT_TYPE_PFR = "ПФР";

        /// <summary>
        /// Every file gets the same type "сведенияПриложение", the value that isAttachmentDeletable
        /// and generateDescriptor treat as a supplementary attachment; afterAddAttachment may
        /// replace it for formalized file names.
        /// </summary>
        protected override string getAttacmentDocType(string file)
        {
            return "сведенияПриложение";
        }

        protected override bool isAttachAvailable()
        {
            return true;
        }

        /// <summary>
        /// Only the name part of the path is tested, so directory names never affect the result;
        /// the wildcard pattern is turned into a regex by RegExHelper and matched ignoring case.
        /// </summary>
        protected bool isFileNameFormal(string filename)
        {
            string file = Path.GetFileName(filename);
            string pattern = RegExHelper.WildcardToRegex("PFR-*-*-*.xml");
            var regex = new System.Text.RegularExpressions.Regex(pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            return regex.IsMatch(file);

        }

        /// <summary>
        /// A cancelled dialog returns null and nothing happens; a name that looks like a formalized
        /// report needs the user to confirm the warning, and declining it stops before attachFile.
        /// </summary>
        protected override void performAttachAction()
        {
            string filter = "Все разрешенные документы" + "|" + "*.doc;*.docx;*.xls;*.xlsx;*.txt;*.rtf;*.odf;*.ods;*.pdf;*.jpg;*.jpeg;*.tiff;*.html;*.xml";
            string filename = GenericArmGUI.showOpenFileDlg("Выберите НЕФОРМАЛИЗОВАННЫЙ файл для вложения", filter);
            if (filename == null)
                return;
            if (isFileNameFormal(filename))
            {
                if (!GenericArmGUI.getInstance().showWarningDlg("Вы пытаетесь добавить файл отчетности как неформализованный!\r\nВ соответствии с требованиями СФР отправка файлов отчетности производится путем импорта через соответствующий пункт \"Импорт\" в программе. \r\nЕсли вы уверены в необходимости добавления отчетов как неформализованных, нажмите \"ОК\", иначе \"Отмена\""))
                {
                    return;
                }

            }
            attachFile(filename);
        }

        /// <summary>
        /// Disabled actions return false before anything runs; CREATE_IS is handled here by passing
        /// a one-item list holding this document to ISRequestHelper.createIs, and every other
        /// action goes to the base implementation.
        /// </summary>
        public override bool performAction(string actionName, string parameter, params object[] targets)
        {
            var action = MelveLin.engine.GenericArmEngine.ActionList.getAction(actionName);
            document.getById(document.Id);

            if (!isActionEnabled(actionName))
                return false;

            if (actionName == "CREATE_IS")
            {
                List<MelveLin.engine.IGenericArmDocument> list = new List<MelveLin.engine.IGenericArmDocument>();
                list.Add(document);
                ISRequestHelper.createIs(list);
                return true;
            }

            return base.performAction(actionName, parameter, targets);
        }

        protected override void init()
        {
            docType = PfrDocPlugin.DOCTYPE_SVEDPFR;
        }

        /// <summary>
        /// Order of the tests matters: CHECK is off only in no-FLK mode, EDIT is always off,
        /// DELETE_ATTACHMENT is always on even where the base would refuse it, and anything else
        /// follows the base rules.
        /// </summary>
        public override bool isActionEnabled(string actionName)
        {
            if (isNoFlkMode && actionName == "CHECK")
                return false;
            else if (actionName == "EDIT") // disable edit at all!
                return false;
            else
                if (actionName == "DELETE_ATTACHMENT")
                    return true;
                else
                    return base.isActionEnabled(actionName);


        }

        /// <summary>
        /// Only attachments still typed "сведенияПриложение" can be removed; formalized files
        /// retyped in afterAddAttachment cannot.
        /// </summary>
        protected override bool isAttachmentDeletable(CourierAttachment att)
        {
            return att.attDocType.Equals("сведенияПриложение");
        }

        /// <summary>
        /// Formalized names first get the sved note type, then a type derived by PFRFileParser; a
        /// parse failure is only logged and keeps the note type, and the result is saved with
        /// att.update(). Then the descriptor is rewritten, a файл node with type, name and
        /// attachment id is appended to the content XML, and a CHECKED document goes back to DRAFT
        /// because its content changed. Finally the preview of the selected document is refreshed.
        /// </summary>
        public override void afterAddAttachment(CourierAttachment att)
        {
            if (isFileNameFormal(att.FileName))
            {
                // Fallback type that stays if parsing below throws.
                att.attDocType = Courier.NET.standard_plugins.pfr.sved.PfrSvedExchangeDocPlugin.getSvedNoteFileType();

                try
                {
                    //если формализованный, то попытаемся определить тип вложения по имени файла
                    PFRFileParser p = new PFRFileParser(att.FileName, att.getFile());
                    att.attDocType = PFRFileParser.getAttDocType(p.docType, p.docForm);
                }
                catch (Exception ex)
                {
                    RennefenLogger.warn("Ошибка в определении типа вложения пфр: " + ex.Message);
                }
                att.update();
            }

            MemoryStream file = new MemoryStream(engine.getFileStore().readFile(document.Id, document.filename, true));

            //перезаписываем файл описания в хранилище
            engine.getFileStore().writeFile(document.Id, document.filename, XmlUtil.saveIn1251(generateDescriptor()));

            var docXml = new XmlDocument();
            docXml.LoadXml(document.getDocContentXML());

            var docNode = document.getDocumentXmlNode(docXml);

            var attInfoXml = new XmlDocument();
            // SecurityElement.Escape keeps quotes, ampersands and angle brackets in file names
            // from breaking the XML; the {3} slot gets null, which string.Format writes as
            // nothing, so the element is empty.
            attInfoXml.LoadXml(
                string.Format("<файл тип=\"{0}\" имя=\"{1}\" attId=\"{2}\">{3}</файл>",
                    att.attDocType, System.Security.SecurityElement.Escape(att.FileName), att.Id, null));

            docNode.AppendChild(docXml.ImportNode(attInfoXml.DocumentElement, true));
            document.updateDocContentXML(docXml);

            // Other states are kept, but are still saved again with a new last-edited date.
            if (document.state == "CHECKED")
                document.state = "DRAFT";
            document.updateDocStateAndLastEditedDate(document.state);
            ((GenericArmGUI)engine.getGUI()).previewDocument(((GenericArmGUI)engine.getGUI()).getSelectedDocument());
        }

        /// <summary>
        /// Rewrites the descriptor from the current attachment list and removes the файл node whose
        /// attId equals the attachment id. Unlike adding, the document state is not reset.
        /// </summary>
        public override void afterDeleteAttachment(CourierAttachment att)
        {
            var descXml =  generateDescriptor();
            engine.getFileStore().writeFile(document.Id, document.filename, XmlUtil.saveIn1251(descXml));

            var docXml = new XmlDocument();
            docXml.LoadXml(document.getDocContentXML());

            var docNode = document.getDocumentXmlNode(docXml);

            try
            {
                // For Id 5 the query is файл[@attId=5], a numeric comparison that matches
                // attId="5" as written by afterAddAttachment; if no node matches, the failure is
                // logged and the unchanged content XML is still saved.
                docNode.RemoveChild(docNode.SelectSingleNode("файл[@attId=" + att.Id.ToString() + "]"));
            }
            catch (Exception ex)
            {
                RennefenLogger.warn("Не удалось удалить нод файл[@attId=" + att.Id.ToString() + "]: " + ex.Message);
            }
            document.updateDocContentXML(docXml);

            ((GenericArmGUI)engine.getGUI()).previewDocument(((GenericArmGUI)engine.getGUI()).getSelectedDocument());
        }
        /// <summary>
        /// Builds the descriptor from document data. The send time is signDate, or the current
        /// local time when unsigned, in yyyy-MM-ddTHH:mm:ss form. It also holds the sender's code
        /// and one пачка per attachment of any type other than "сведенияПриложение". Only when at
        /// least one "сведенияПриложение" exists is a second section added listing those.
        /// описаниеПачек is always created, even when empty.
        /// </summary>
        protected XmlDocument generateDescriptor()
        {
            var doc = new XmlDocument();
            var root = doc.CreateElement("описаниеСведений");
            doc.AppendChild(root);

            var elm = doc.CreateElement("датаВремяОтправки");
            root.AppendChild(elm);
            elm.InnerText = document.signDate == null ? string.Format("{0:yyyy-MM-ddTHH:mm:ss}", DateTime.Now) : string.Format("{0:yyyy-MM-ddTHH:mm:ss}", document.signDate);

            elm = doc.CreateElement("регистрационныйНомерОрганизации");
            elm.InnerText = document.sender.code;
            root.AppendChild(elm);

            elm = doc.CreateElement("описаниеПачек");
            root.AppendChild(elm);

            // Set during the first pass so the описаниеПриложений section is only created when it
            // will have entries.
            var isSvedAtt = false;
            foreach (CourierAttachment att in document.getAttachments())
            {
                if (att.attDocType.Equals("сведенияПриложение"))
                {
                    isSvedAtt = true;
                    continue;
                }


                var top = doc.CreateElement("пачка");
                elm.AppendChild(top);

                var idDoc = doc.CreateElement("идентификаторДокумента");
                top.AppendChild(idDoc);
                string guid = TextUtils.getGUIDNoDashes();
                // The attachment's own GUID is used, so an attachment keeps the same identifier
                // each time the descriptor is regenerated.
                idDoc.InnerText = att.GUID;

                var nameElemt = doc.CreateElement("имяФайла");
                top.AppendChild(nameElemt);
                nameElemt.InnerText = att.FileName;
            }
            //ADDING ATTACHMENT SECTION
            if (isSvedAtt)
            {
                elm = doc.CreateElement("описаниеПриложений");
                root.AppendChild(elm);

                foreach (CourierAttachment att in document.getAttachments())
                {
                    if (!att.attDocType.Equals("сведенияПриложение"))
                        continue;
                    var top = doc.CreateElement("приложение");
                    elm.AppendChild(top);

                    var idDoc = doc.CreateElement("идентификаторДокумента");
                    top.AppendChild(idDoc);
                    string guid = TextUtils.getGUIDNoDashes();
                    idDoc.InnerText = att.GUID;

                    var nameElemt = doc.CreateElement("имяФайла");
                    top.AppendChild(nameElemt);
                    nameElemt.InnerText = att.FileName;
                }
            }
            return doc;
        }

        /// <summary>
        /// Runs the document's check plugin with this plugin's multiDocContext while a progress
        /// form is shown. A pass sets getCheckedDocState() and a fail sets DRAFT, but only for
        /// DRAFT or CHECKED documents. The success message is suppressed when silentIfOK; failures
        /// are always shown. Each HTML report of the PfrCheckPlugin then opens in its own modal
        /// viewer before the progress form is hidden, and dialogResult is always OK.
        /// </summary>
        protected override bool performCheckAction(CourierAction action, bool silentIfOK, bool showCancelBtn, out DialogResult dialogResult)
        {
            dialogResult = DialogResult.OK;

            // Captured before the check, so a document in any other state keeps its state whatever
            // the result.
            bool needRecountHashes = document.state.Equals("DRAFT") || document.state.Equals("CHECKED");

            ICheckDocPlugin plugin = engine.PluginsManager.getCheckDocPlugin(document);
            ((IGenericDocPlugin)plugin).multiDocContext = this.multiDocContext;
            GenericArmGUI.showProgressForm("Проверка документа " + document.filename, -1);

            bool checkResult = plugin.check();

            if (checkResult)
            {
                // update state and suffixes
                if (needRecountHashes)
                {
                    document.updateDocState(getCheckedDocState(), "");
                }

                if (!silentIfOK)
                {
                    ((GenericArmGUI)engine.getGUI()).showMessage("Проверка успешно завершена.");
                }
            }
            else
            {
                if (needRecountHashes)
                {
                    document.updateDocState("DRAFT", "");
                }
                ((GenericArmGUI)engine.getGUI()).showMessage("Проверка не пройдена, документ содержит ошибки!");
            }

            GoToFolder = "*";

            // Reports are shown one after another; each dialog must be closed before the next
            // opens.
            foreach (string html in (plugin as PfrCheckPlugin).reports)
            {
                using (ViewDocForm vdf = new ViewDocForm())
                {
                    vdf.WebBrowser.Navigate(html);
                    vdf.ShowDialog();
                }
            }
            GenericArmGUI.hideProgressForm();

            return checkResult;
        }
    }
}
