/*
 * Builds one outgoing Rosstat accounting report from several XML files that the respondent
 * chooses. createDoc reads each file into memory and takes the first file's header as the
 * reference. checkFormat then compares every file's INN and period with it and runs the format
 * checker; errors the user accepts only lower the new document to DRAFT. The files are merged into
 * one Windows-1251 XML and stored as the main file under a generated SO_BUH_ name. Finally the
 * originals are read again from disk and attached.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Generic;
using Courier.NET.GUI;
using MelveLin.util;
using com.rennefen.mns.formatchecker.intf;
using Courier.NET.engine;
using Courier.NET.DB;
using MelveLin.engine;
using MelveLin.mns;
using MelveLin.GUI;

namespace CourierPluginNalogPFR.standard_plugins.rosstat.statreport
{
	[CourierDocPluginAttribute] 
	public class RSCreateBuhReportPlugin : DefaultCreateDocPlugin
    {
		/// <summary>
		/// Full paths picked in the dialog. createDoc replaces this list, and addAttachments reads
		/// the files again from these paths.
		/// </summary>
		protected List<String> filenames = new List<String>();
		/// <summary>
		/// Header of the first chosen file. It is the reference for the period checks and supplies
		/// KND, period and file id to the subject and the XML headers.
		/// </summary>
		protected MNSXmlFileHeaderInfo hr = null;
        /// <summary>
        /// Set when the user accepts format errors for any file; createDoc then gives the document
        /// the DRAFT state instead of CHECKED.
        /// </summary>
        protected bool errorsFound = false;

        /// <summary>
        /// Both flags are read from the Debug settings at the start of createDoc. silentMode makes
        /// askToIgnoreErrors accept errors without showing any dialog.
        /// </summary>
        protected bool silentMode = false;
        protected bool noFLKMode = false;

        public override int? createDoc(string doctype, string code, string version, CourierDocument docToClone)
        {
            silentMode = engine.getSetting("Debug", "SilentImport").Equals("true", StringComparison.OrdinalIgnoreCase);
            noFLKMode = engine.getSetting("Debug", "NoFLC").Equals("true", StringComparison.OrdinalIgnoreCase);

            checkRecipientEmailDomain = false;

            // Recipients must exist before the file dialog opens. Only the first one returned is
            // used for the file name and the document.
            List<CourierAbonent> rcpts = getAvailableRecipients();
            if (rcpts.Count == 0)
                throw new Exception("Не найдено ни одного возможного получателя!\r\nУбедитесь, что в справочнике существует ТОГС и правильно заполнен его код в настройках организации.");

            targetAbonentFilterExtraCondition = "ABN_TYPE='Росстат'";

            // пользователь еще вроде как должен выбирать файлы
            ExtChooseFileDlg dlg = new ExtChooseFileDlg();
            dlg.IsMultiSelect = true;
            // Cancelling the dialog returns null before any file is read or any document is
            // created.
            if (dlg.execute(getFileDialogFilter(), new RSBOParsingFilterPlugin()))
            {
                filenames = new List<string>(dlg.FileNames.ToArray());
            }
            else
                return null;

            // проверим, что они читаемы + заполним header info
            List<MemoryFile> mfiles = new List<MemoryFile>();

            foreach (String s in filenames)
            {
                mfiles.Add(new MemoryFile(Path.GetFileName(s), File.ReadAllBytes(s)));
            }

			hr = new MNSXmlFileHeaderInfo("XDesc");
            // Only the first file is parsed into hr here, and checkFormat compares against hr, so
            // it must run after this line.
            hr.parse(filenames[0], mfiles[0].Content);

            checkFormat(mfiles);

            // пользователь выбрал файлы, теперь генерируем просто один файл с комбинацией других
            byte[] buhStatOtchFile = generateSOFile(mfiles);

            // генерируем имя
            CourierAbonent rcpt = rcpts[0];
            // Splitting on "_" takes the fifth and sixth parts of the first file name. For
            // NO_A_B_C_D_E_F.xml, comps[4] is "D" and comps[5] is "E", which gives
            // SO_BUH_<code>_<code>_D_E_<guid>.xml. A name with fewer than six parts throws.
            String[] comps = Path.GetFileName(filenames[0]).Split("_".ToCharArray());
            String guid = TextUtils.getGUIDNoDashes();
            String subjFilename = "SO_BUH_" + rcpt.code + "_" + rcpt.code + "_" +
                                                comps[4] + "_" + comps[5] + "_" + guid + ".xml";

            String subject = "Бухгалтерская отчетность в ОСГС КНД " + hr.KND+" период "+hr.PeriodCode+" "+hr.PeriodYear+"г";
            document = new CourierDocument(engine.getDBConnection(), engine);

			document.init(RSDocPlugin.RS_TYPE_PREFIX + "отчетСтат", "БухСтатОтч", version, subjFilename, subject,
					engine.LocalOrganization.Id, rcpt.Id, errorsFound ? "DRAFT" : "CHECKED");
			document.GUID = guid; // так надо
            document.hasAttachments = true;
            base.selectGroupForPrimaryDocument(false, false);
            // insert comes before the header generation, the file store write and the attachments,
            // because all three key on document.Id.
            document.insert();

            // добавляем заголовки и вложения
            generateXmlHeaders();
            engine.getFileStore().writeFile(document.Id, document.filename, buhStatOtchFile);
            addAttachments();

            engine.getGUI().MainFoldersTree.refreshHotCount(new string[] { "DRAFT", "DRAFT_ALL" });
            document.addDocHistoryItem("INFO", "CREATEDOC", "Документ создан");

            return document.Id;
		}

        /// <summary>
        /// Each file's root element is copied under a new БухСтатОтч root through XmlUtil.CopyNode
        /// with "Файл". A file that is not well-formed XML makes Load throw, and the finally block
        /// still hides the progress form.
        /// </summary>
        protected byte[] generateSOFile(List<MemoryFile> atts)
        {
            XmlDocument doc = new XmlDocument();

            // а теперь whatever PHP-way
            XmlNode rootnode = doc.CreateElement("БухСтатОтч");

            doc.AppendChild(rootnode);

            try
            {
                int iProgress = 0;
                foreach (MemoryFile mf in atts)
                {
                    // Progress is computed before the increment, so with four files it shows 0,
                    // 25, 50 and 75.
                    GenericArmGUI.showProgressForm("Формирование единого отчета...", 100 * iProgress / atts.Count);
                    iProgress++;

                    // дробим их и говорим
                    XmlDocument tempDoc = new XmlDocument();
                    tempDoc.Load(new MemoryStream(mf.Content));

                    XmlUtil.CopyNode(tempDoc.DocumentElement, "Файл", rootnode);
                }
            }
            finally
            {
                GenericArmGUI.hideProgressForm();
            }

            // в виде массива байт
            return XmlUtil.getXmlByteArray(doc, Encoding.GetEncoding(1251), false, " ");
        }


        // форматно-логический контроль
        protected List<IMNSFormatError> runChecker(MemoryFile mf)
        {
            // Starts the parser check, then waits by polling CheckCompleted every 50 ms while
            // Application.DoEvents keeps the UI responsive. The loop has no timeout.
            GenericArmGUI.showProgressForm("Чтение и проверка файла " + mf.FileName, -1);

            MNSFileParser parser = engine.getMNSFileParser();
            parser.checkXMLFile(mf.FileName, mf.Content, "", null);
            while (!parser.CheckCompleted)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }

            List<IMNSFormatError> errors = parser.Errors;

            GenericArmGUI.hideProgressForm();

            return errors;
        }

        // проверки форматки в полученном файле
        protected void checkFormat(List<MemoryFile> files)
        {
            // Every file, the first one included, is checked against the account's code and the
            // first file's header. The first mismatch, or an error list the user refuses, throws
            // and stops the whole import.
            CourierAbonent lo = CourierEngine.Instance.LocalOrganization;
            MNSXmlFileHeaderInfo headerInfo = new MNSXmlFileHeaderInfo("XDesc");

            // проверим заголовочную инфу в каждом из файлов
            foreach (MemoryFile mf in files)
            {
                headerInfo.parse(mf.FileName, mf.Content);

                if (headerInfo.INN != lo.code)
                    throw new Exception("ИНННП " + headerInfo.INN + " в файле " + mf.FileName + " не соответствует ИНН учетной записи!");

                if (headerInfo.PeriodCode != hr.PeriodCode)
                    throw new Exception("Код периода "+headerInfo.PeriodCode+" в файле "+mf.FileName+" не соответствует коду "+hr.PeriodCode+
                                        " в первом импортированном файле (обязаны совпадать)!");

                if (headerInfo.PeriodYear != hr.PeriodYear)
                    throw new Exception("Год периода " + headerInfo.PeriodYear + " в файле " + mf.FileName + " не соответствует году " + hr.PeriodYear +
                                        " в первом импортированном файле (обязаны совпадать)!");

                // проверим на ошибки 
                List<IMNSFormatError> errors = runChecker(mf);

                if (errors != null && errors.Count > 0)
                {
                    if (!askToIgnoreErrors(errors, mf))
                        throw new Exception("Ошибки форматно-логического контроля!");

                    errorsFound = true;
                }
            }
        }

        /// <summary>
        /// In normal mode the user confirms twice: the result form must return OK, and then the
        /// warning dialog decides. The file content is decoded as Windows-1251 for display.
        /// </summary>
        protected virtual bool askToIgnoreErrors(List<IMNSFormatError> errors, MemoryFile mf)
        {
            if (silentMode)
                return true;

            // отправить на утверждение
            string fileContent = Encoding.GetEncoding(1251).GetString(mf.Content);
            using (Courier.NET.CheckResultForm resultForm = new Courier.NET.CheckResultForm(fileContent, errors))
            {
                if (resultForm.ShowDialog() != DialogResult.OK)
                    return false;
            }

            return engine.getGUI().showWarningDlg( "Импортировать файл "+mf.FileName+", игнорируя ошибки (не рекомендуется)?");
        }

        /// <summary>
        /// The mask limits the dialog to names starting NO_ that contain _ followed by the
        /// account's code. For code "7701" the mask is NO_*_7701*.xml.
        /// </summary>
        public String getFileDialogFilter()
        {
            return "XML-файлы налоговой отчетности|NO_*_" + engine.LocalOrganization.code + "*.xml";
        }

        /// <summary>
        /// Selects Rosstat abonents whose code equals the organisation's РосстатКодОГС property. An
        /// empty result makes createDoc throw.
        /// </summary>
        public override List<CourierAbonent> getAvailableRecipients()
        {
            // получаем справочник ТОГС
            return CourierAbonent
                    .getAll<CourierAbonent>("ABN_TYPE=@param1 AND ABN_CODE=@param2",
                                            "ABN_ID", "Росстат", engine.LocalOrganization.getExtProperty("РосстатКодОГС"));
        }


        // добавление вложений
        private void addAttachments()
        {
			// Every chosen file is read again from disk rather than from the in-memory copies.
			// Each attachment gets the type "Б/О" and its own new GUID.
			foreach (String s in filenames)
			{
                String fn = Path.GetFileName(s);
                Byte[] content = File.ReadAllBytes(s);
				document.attachFile(fn, content, "Б/О", TextUtils.getGUIDNoDashes(), true);
			}
        }

        #region Заголовок XML

        // зголовок РостСтата
        private void generateXmlHeaders()
        {
			// Writes the reference header values onto the generated document's XML. НомерПериода
			// and НомерОтч are always "1", and ТипПериода holds the raw period code.
			XmlDocument doc = document.generateXmlHeaders();
			XmlNode econtNode = document.getDocumentXmlNode(doc);

			// источник - созданный документ или загруженный
			XmlUtil.setAttrValue(econtNode, "Источник", "CREATED");

			XmlUtil.setAttrValue(econtNode, "КНД", hr.KND);
			XmlUtil.setAttrValue(econtNode, "ГодОтч", hr.PeriodYear);
			XmlUtil.setAttrValue(econtNode, "ТипПериода", hr.PeriodCode);
			XmlUtil.setAttrValue(econtNode, "ИдФайл", hr.IdFile);
			XmlUtil.setAttrValue(econtNode, "НомерПериода", "1");
			XmlUtil.setAttrValue(econtNode, "НомерОтч", "1");
			XmlUtil.setAttrValue(econtNode, "ВидОтч", "бухгалтерский");

			// добавим в документ
			document.insertDocContentXML(doc);
        }

        #endregion

        #region Переопределение методов GenericCreateDocPlugin

        public override bool isAvailableForAbonent(CourierAbonent abn)
        {
            // доступен только в точке сдачи отчетности
            return abn.type.Equals("Респондент");
        }

        /// <summary>
        /// The plugin registers under БухСтатОтч, while createDoc gives the documents it creates
        /// the отчетСтат type with БухСтатОтч as the code.
        /// </summary>
        protected override void init()
        {
            docType = RSDocPlugin.RS_TYPE_PREFIX + "БухСтатОтч";
        }

        #endregion
	}
}
