/*
 * Receives ON_INFSOOB and ON_DOCNPNO packages from the tax authority and answers them.
 * processIncoming checks the file-name mask and chooses DOCNPNO mode. It then runs the base intake
 * and parses the main XML, checking recipient and taxpayer INN and writing a description and
 * header values onto the document. A notice of receipt is made if none exists. After that, either
 * a receipt is built (at once, after a prompt, or not at all in manual mode), or a rejection is
 * built from the stored error code and message. Answers are saved as 1251 XML plus an encrypted
 * container in the file store. On a fatal error the user either defers the document or sends a
 * critical-error answer.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents.FZ229;
using MelveLin.GUI;
using MelveLin.mns;
using MelveLin.mns.Format534;
using MelveLin.transport;
using MelveLin.util;
using Courier.NET;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.fz229
{
	/// <summary>
	/// Прием/отправка документов для НО (ON_DOCNPNO_x.xx) 
	/// </summary>
	[Courier.NET.engine.CourierDocPluginAttribute()]
	public class ExchangeFZ229DocNOPlugin534 : ExchangeFZ229DocPlugin534
	{
		/// <summary>
		/// Default main-document schema; checkMainFileXml replaces it with a DOCNPNO schema when
		/// isDOCNPNOMode is set.
		/// </summary>
		public const string INFSOOB_XSD = "ON_INFSOOB_1_893_01_05_02_01.xsd";
		public const string DOCNPNO_XSD = "ON_DOCNPNO_1_886_00_05_01_01.xsd";
		public const string DOCNPNO_XSD_502 = "ON_DOCNPNO_1_886_00_05_02_01.xsd";
		/// <summary>
		/// Set from the file name in processIncoming before the base intake runs; it selects the
		/// XSD in checkMainFileXml and the parser class in parseMainDocument1.
		/// </summary>
		public bool isDOCNPNOMode = false;

		protected override void init()
		{
			base.init();
			docType = DOCTYPE534_IN_OUT;
			code = "10_01";
			mainDocType = "документ";
			isServiceMsg = false;
			isConfirmationNeeded = true;
			mainIncomingDocXsdFileName = INFSOOB_XSD;
			strictXsdCheck = true;			// Более строгая проверка XSD
			originalDocNeeded = false;		// Оригинал документа не нужен (только сведения из ON_INFSOOB)
		}

		/// <summary>
		/// Notices of receipt are stored under code 10_04, matching the transaction code 04 given
		/// to their container below.
		/// </summary>
		protected override void initConfirmationDoc(CourierDocument confirmationDoc)
		{
			confirmationDoc.setDocType(DOCTYPE534_IN_OUT, "10_04");
		}

		protected override void initConfirmationContainer(UniFormatContainer container)
		{
			container.ExchangeType = "Документ";
			container.ExchangeTypeCode = "10";
			container.TransactionType = "ИзвещениеДокументНП";
			container.TransactionTypeCode = "04";
		}

		/// <summary>
		/// The send-date confirmation never gets a notice of receipt, whatever the base rule
		/// decides; the type is compared ignoring case.
		/// </summary>
		protected override bool isDocSuitableForConfirmation(UniFormDocument doc)
		{
			if (!base.isDocSuitableForConfirmation(doc)) return false;
			return !doc.DocType.Equals("подтверждениеДатыОтправки", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Type code 04, the send-date confirmation, is expected to be signed by the local
		/// organization's mail server; every other type is expected to be signed by the document's
		/// sender.
		/// </summary>
		protected override CourierAbonent getSignerAbnForIncomingDocument(UniFormDocument uniDoc)
		{
			RennefenLogger.info("Получаем предполагаемого подписанта для " + uniDoc.OriginalDocFileName);
			if (uniDoc.DocTypeCode == "04")
			{
				return CourierEngine.Instance.LocalOrganization.getMailServer();
			}
			else
			{
				return document.getSender();
			}
		}

		/// <summary>
		/// Returns true for a processed receipt path or a sent rejection. Returns false for a
		/// deferred document, a document of another access group, or a fatal failure. The rejection
		/// branch returns true even though result is false.
		/// </summary>
		public override bool processIncoming(UniFormatContainer container)
		{
			bool result = false;
			try
			{
				// The mask is ON_, then INFSOOB or DOCNPNO, a 4-, 12- or 19-digit part, a 12- or
				// 19-digit part, 4 digits, 8 digits, and a tail of 1 to 36 hex digits, underscores
				// or dashes. For example, ON_DOCNPNO_1111_222222222222_3333_44444444_A1.xml
				// matches, case ignored. A mismatch throws before any rejection can be built.
				string pattern = @"^ON_(INFSOOB|DOCNPNO)_(\d{4}|\d{12}|\d{19})_(\d{12}|\d{19})_\d{4}_\d{8}_[0-9_\-A-F]{1,36}\.xml$";
				IUniFormDocument mainDoc = container.getDocByType(mainDocType);
				string filename = mainDoc.OriginalDocFileName;
				Regex regex = new Regex(pattern, RegexOptions.IgnoreCase);
				if (!regex.IsMatch(filename))
					throw new Exception534("Имя файла " + filename + " не подчиняется форматной маске!", "0200100000");

				string ffup = filename.ToUpper();
				// Set before the base intake so that any later schema choice or parse in this
				// class sees the right mode.
				isDOCNPNOMode = ffup.StartsWith("ON_DOCNPNO");

				result = base.processIncoming(container);

				// This exact base message marks a document of another access group; the method
				// returns false without a notice or an answer.
				if (errorMsgForIncoming == "Не удалось обработать (документ принадлежит другой группе доступа)")
					return false;

				if (result)
				{
					try
					{
						// A parse or INN-check failure becomes a rejection: its Exception534 code,
						// message and exception are kept for generateUODoc.
						parseMainDocument();
						document.updateDocExtState("UNREAD PENDING");
					}
					catch (Exception534 e534)
					{
						result = false;
						RennefenLogger.error("Ошибка разбора требования, генерируем отказ!", e534);
						errorCodeForIncoming = e534.ErrorCode;
						errorMsgForIncoming = e534.ErrorMessage;
						errorException = e534;
					}
				}

				// A notice is attempted even after a failed parse so that a rejection can follow
				// it. A failure here is shown and appended to the message, but processing
				// continues.
				if (confirmationDoc == null)
				{
					try
					{
						RennefenLogger.info("Пытаемся создать извещение для отказа...");
						createConfirmation();
					}
					catch (Exception e3)
					{
						GenericArmGUI.getInstance().showWarningMessage("Не удалось создать извещение на Требование НО: " + e3.Message + "\r\nКак правило, в такой ситуации не удается создать и отказ/квитанцию.");
						errorMsgForIncoming += "\r\nНе удалось создать извещение на Требование НО: " + e3.Message;
					}
				}

				if (result)
				{
					// The FZ229 ManualMode setting: "true" skips the answer, "false" answers at
					// once, and any other value asks the user first.
					string val = engine.getSetting(FZ229, "ManualMode").ToLower();
					if (val != "true")
					{
						if (val == "false" || CourierGUI.Instance.showConfirmDlgYesNo("Сформировать квитанцию для НО в ответ на полученное требование?\r\n" +
																"(Нажав 'Нет', Вы должны будете сформировать и отправить квитанцию либо отказ вручную в установленные законом сроки)."))
						{
							createAnswer(true);
							document.updateDocExtState("UNREAD CONFIRMED");
						}
					}
				}
				else
				{
					// Without main content there is nothing to parse for a rejection, so the
					// stored error is rethrown to the outer handler with its cause.
					if (mainDocContent == null)
						throw new Exception(errorMsgForIncoming, errorException);

					// Parses again without INN checks, so a rejection can still be built when
					// those checks were what failed.
					parseMainDocument1(false);
					createAnswer(false, true);		// отказ
					document.updateDocExtState("UNREAD REJECTED");
					return true;	// Да, true, так как отказ состоялся. Если имя файла, например, не подходит, то мы бы не делали отказ
				}
			}
			catch (Exception e)
			{
				// If the user defers, the document goes to PROCESSING_ERROR and false is returned
				// for later processing. Otherwise a critical-error answer with the stack trace is
				// sent, any notice already created is deleted and purged, and the state still
				// becomes PROCESSING_ERROR.
				result = false;
				RennefenLogger.error("Ошибка приема требования", e);
				if (CourierGUI.Instance.showErrorDlg("Ошибка обработки входящего требования: " + e.Message +
					"\r\nЕсли ошибка вызвана устранимыми причинами (например, отсутствует личный сертификат для расшифровки и т.д.), Вы можете попытаться обработать данный документ позже." +
					"\r\nОтложить документ для повторной обработки (при отрицательном ответе будет сформировано сообщение о критической ошибке приема для НО)?"))
				{
					document.updateDocState("PROCESSING_ERROR");
					return false;
				}
				string ecode = "";
				// Only an Exception534 supplies an error code; any other exception sends an empty
				// code.
				if (e is Exception534) ecode = (e as Exception534).ErrorCode;
				createCriticalErrorAnswer(errorMsgForIncoming, e.Message + "\r\nТрейс:\r\n" + e.StackTrace.ToString(), ecode);
				errorMsgForIncoming += "\r\nНе удалось создать ответ (квитанцию или отказ) на Требование НО: " + e.Message;
				if (confirmationDoc != null)
				{
					confirmationDoc.updateDocState("DELETED");
					confirmationDoc.isPurged = true;
					confirmationDoc.update();
					confirmationDoc.addDocHistoryItem("WARN", "MAIL", "Извещение удалено, так как произошла критическая ошибка обработки входящего требования.");
				}
				document.updateDocState("PROCESSING_ERROR");
			}
			return result;
		}

		protected override void checkMainFileXml(UniFormDocument uniDoc)
		{
			// Reads the XDesc header version: 5.01 selects DOCNPNO_XSD and any other version
			// selects the 5.02 schema. In INFSOOB mode the schema set in init stays.
			MNSXmlFileHeaderInfo headerInfo = new MNSXmlFileHeaderInfo("XDesc");
			headerInfo.parse(mainUniDocument.DocFileName, mainDocContent);
			if (isDOCNPNOMode)
				mainIncomingDocXsdFileName = headerInfo.VersionAttr == "5.01" ? DOCNPNO_XSD : DOCNPNO_XSD_502;
			base.checkMainFileXml(uniDoc);
		}

		/// <summary>
		/// Splits the received file name on '_'. For ON_DOCNPNO_1111_222222222222_3333_..., prefix
		/// KV gives KV_ONDOCNPNO_&lt;sender code&gt;_3333_222222222222_&lt;today
		/// yyyyMMdd&gt;_&lt;GUID without dashes&gt;.
		/// </summary>
		protected virtual string generateAnswerIdFile(string prefix)
		{
			var splittedFileName = document.filename.Split('_');
			if (splittedFileName.Length < 3)
				throw new Exception("Имя присланного файла " + document.filename + " не позволяет сгенерировать имя/ИдФайл извещения о получении!");

			string typefnsyear = splittedFileName[0] + splittedFileName[1];

			return prefix + "_" + typefnsyear + "_" + 
				document.sender.code + "_" +
				splittedFileName[4] + "_" +
				splittedFileName[3] + "_" +
				DateTime.Now.ToString("yyyyMMdd") + "_" +
				TextUtils.getGUIDNoDashes();
		}

		/// <summary>
		/// isPositive chooses a receipt (KvitFZ229Doc, id prefix KV) or a rejection
		/// (RejectionFZ229Doc, prefix UO). When usePreParsedInfSoob is false, the content is
		/// reloaded and parsed with INN checks; when true, infSoob from the caller is reused. On
		/// any failure the new record is deleted and a RegularExceptionWithMessage listing
		/// foundErrors is thrown.
		/// </summary>
		public CourierDocument createAnswer(bool isPositive, bool usePreParsedInfSoob = false)
		{
			RennefenLogger.info("Генерируем документ с результатом приема (" + (isPositive ? "КВИТАНЦИЯ" : "ОТКАЗ") + ")");

			if (!usePreParsedInfSoob)
			{
				mainDocContent = document.getDocContent();
				parseMainDocument();
			}

			CourierDocument newDoc = new CourierDocument();
			try
			{
				newDoc.init(DOCTYPE534_IN_OUT,
						"", "", "", "",
						document.receiverAbnId, document.senderAbnId, "CHECKED");

				Document534Base answerDoc = (isPositive ? generateKvitDoc() : generateUODoc());
				newDoc.setDocType(DOCTYPE534_IN_OUT, isPositive ? "10_05" : "10_05");

				CourierDocument originalIonDoc = new CourierDocument();
				// relatedOriginalDocId.Value throws when the id is null, which sends control to
				// the catch below.
				originalIonDoc.getById(document.relatedOriginalDocId.Value);

				answerDoc.idFile = generateAnswerIdFile(isPositive ? "KV" : "UO");
				newDoc.filename = answerDoc.idFile + ".xml";

				newDoc.description = generateAnswerSubject(isPositive);
				newDoc.isServiceMessage = true;

				newDoc.relatedDocId = document.Id;

				newDoc.relatedOriginalDocId = document.relatedOriginalDocId;

				newDoc.isServiceMessage = true;

				newDoc.groupId = document.groupId;
				// The record is inserted before any files are written; both files are stored under
				// newDoc.Id.
				newDoc.insert();

				// сам документ квитанция/отказ
				var docContent = XmlUtil.saveIn1251(answerDoc.generateXml());
				engine.getFileStore().writeFile(newDoc.Id, newDoc.filename, docContent);


				// The container is exchange 10, transaction 05 (result of intake), and its
				// ExchangeId is the incoming document's GUID. The answer inside it is typed 06 for
				// a receipt or 05 for a rejection.
				UniFormatContainer newContainer = createConfirmationEmptyContainer("Документ", "10", "РезультатПриемаДокументНП", "05", document.getSender());
				newContainer.ExchangeType = "Документ";
				newContainer.ExchangeTypeCode = "10";
				newContainer.TransactionType = "РезультатПриемаДокументНП";
				newContainer.TransactionTypeCode = "05";
				newContainer.ExchangeId = document.GUID;

				UniFormDocument docForInclusion = createRecvNotificationUniDoc(docContent, newDoc,
					isPositive ? "квитанцияОПриеме" : "уведомлениеОбОтказе",
					isPositive ? "06" : "05"
				);
				newContainer.addDocument(docForInclusion);

				// Only the included answer is encrypted, for the certificates from
				// calcRecipientCerts(true), before the container bytes are saved as filename.zip.
				docForInclusion.encrypt(calcRecipientCerts(true));

				engine.getFileStore().writeFile(newDoc.Id, newDoc.filename + ".zip",
					newContainer.createContainer());

				newDoc.updateDocState("CRYPTED");
				newDoc.addDocHistoryItem("INFO", "MAIL", "Документ подготовлен к отправке");

				var newDocXml = newDoc.generateXmlHeaders();
				newDoc.addXmlDocHeader(newDoc.getDocumentXmlNode(newDocXml), "ДатаКвит", DateTime.Today.ToString("dd.MM.yyyy"), true);
				newDoc.insertDocContentXML(newDocXml);

				// A receipt also stamps the incoming document with ДатаКвит set to today and
				// СрокИсп set to five working days later, as computed by HolidaysReference.
				if (isPositive)
				{
					var docNode = document.getDocumentXmlNode();
					document.addXmlDocHeader(docNode, "ДатаКвит", DateTime.Today.ToString("dd.MM.yyyy"), true);
					DateTime srokIsp = HolidaysReference.addWorkingDays(DateTime.Today, 5);
					document.addXmlDocHeader(docNode, "СрокИсп", srokIsp.ToString("dd.MM.yyyy"), true);
					document.updateDocContentXML(docNode.OwnerDocument);
				}

				return newDoc;
			}
			catch (Exception e)
			{
				RennefenLogger.error("Ошибка формирования ответа на требование", e);
				document.addDocHistoryItem("ERROR", "MAIL", "Ошибка формирования ответа для НО на требование");
				try
				{
					newDoc.delete();
				}
				catch { }

				string errorb = "Не удалось сгенерировать ответ по причине: " + e.Message;
				if (foundErrors != null && foundErrors.Count > 0)
				{
					foreach (ErrorData534 error in foundErrors)
					{
						errorb += "\r\n" + error;
					}
				}
				throw new RegularExceptionWithMessage(errorb, "ERROR");
			}
		}

		protected override void parseMainDocument()
		{
			parseMainDocument1(true);
		}

		/// <summary>
		/// Loads mainDocContent as Windows-1251 XML into the DOCNPNO or INFSOOB parser. withCheck
		/// enforces the INN rules, and each failure is an Exception534 with code 0400100001. The
		/// recipient INN must equal the local organization code. The taxpayer INN must equal it
		/// too, or, in РежимУП mode, may instead match an active, unblocked ПредстЛицо abonent.
		/// </summary>
		protected void parseMainDocument1(bool withCheck)
		{
			var xdd = new XmlDocument();
			xdd.LoadXml(Encoding.GetEncoding(1251).GetString(mainDocContent));
			infSoob = isDOCNPNOMode ? new FZ229DOCNPNO_501Document() : new FZ229InfSoobDoc();
			infSoob.parse(xdd);

			bool isUPMode = engine.LocalOrganization.getExtProperty("РежимУП").ToLower() == "true";

			if (withCheck)
			{
				var rcpt = infSoob.rcptInfo;
				if (string.IsNullOrEmpty(rcpt.inn))
					throw new Exception534("Не найден ИНН получателя!", "0400100001");
				if (!engine.LocalOrganization.code.Equals(rcpt.inn))
					throw new Exception534("ИНН получателя " + rcpt.inn + " не совпадает с ИНН абонента!", "0400100001");

				var payer = infSoob.payerInfo;
				if (string.IsNullOrEmpty(payer.inn))
					throw new Exception534("Не найден или не заполнен ИНН НП в принятом документе!", "0400100001");
				if (isUPMode)
				{
					bool isUP = false;
					isUP = engine.LocalOrganization.code.Equals(payer.inn);
					int cntPredstAbns = 0;
					try
					{
						// A failed count query is swallowed and leaves 0, which rejects the
						// taxpayer unless it is the organization itself.
						if (!isUP) cntPredstAbns = (int)DBHelper.executeScalar(@"SELECT COUNT(*) FROM abonents 
																				WHERE ABN_CODE=@param1 AND abn_type = 'ПредстЛицо' AND ABN_DELETED=0 AND ABN_BLOCKED=0", payer.inn);
					}
					catch
					{ }
					if (cntPredstAbns == 0 && !isUP)
						throw new Exception534("ИНН НП " + payer.inn + " не совпадает ни с ИНН текущей организации-УП, ни с ИНН представляемых лиц!", "0400100001");
				}
				else
				{
					if (!engine.LocalOrganization.code.Equals(payer.inn))
						throw new Exception534("ИНН НП " + payer.inn + " не совпадает с ИНН абонента!", "0400100001");
				}
			}

			string kndDescr1 = "";
			string kndDescr2 = "";
			int kndCount = 0;
			int maxKndDescrLength = 255; // не менее 15 символов (ПоясненияИлиРеквизитыФайлаПояснения)
			int attachCnt = incomingContainer.Docs.Count;
			// With n container documents and n > 1, each name is allowed 240/(n-1) characters. For
			// example, 5 documents give 60, so a longer name is cut to 55 characters plus "...".
			if (attachCnt > 1) maxKndDescrLength = 240 / (attachCnt - 1);
			foreach (UniFormDocument doc in incomingContainer.Docs)
			{
				if (doc.DocTypeCode != "03") continue;		// Описание - не добавляем в описание док-та!
				try
				{
					kndCount++;
					// The first 7 characters of the file name give the KND name. A shorter name
					// throws and is skipped silently, although kndCount has already counted it.
					var fn = doc.OriginalDocFileName.Substring(0, 7);
					var knddoc = MNSSimpleDocumentOld.getReadableNameForKND(fn);
					kndDescr2 = knddoc; // Имя последнего документа
					if (knddoc.Length > maxKndDescrLength) knddoc = knddoc.Substring(0, maxKndDescrLength - 5) + "...";
					kndDescr1 += knddoc;
					kndDescr1 += ", ";
				}
				catch (Exception)
				{
				}
			}

			if (kndDescr1.Length > 2) kndDescr1 = kndDescr1.Substring(0, kndDescr1.Length - 2);

			// More than one attachment gives "Nшт. (names)"; one or none gives ": " and the last
			// name, which is empty when there is none. A description over 250 characters is cut to
			// 250 plus "...".
			document.description = "Документ НО " + 
				(kndCount > 1 ?
				kndCount.ToString() + "шт. (" + kndDescr1 + ")" :
				": " + kndDescr2
				);
			if (document.description.Length > 250) document.description = document.description.Substring(0, 250) + "...";
			document.update();

			var docNode = document.getDocumentXmlNode();
			document.addXmlDocHeader(docNode, "Описание", document.description, false);

			document.addXmlDocHeader(docNode, "ИдОтпр", infSoob.senderInfo.inn, true);
			var fz229NOInfData = infSoob.InfoSoobDataList;
			string NomDoc = "", KNDDoc = "", DataDoc = "";
			// Entries with KND 1165014 are left out; the rest are joined, comma-separated, into
			// three parallel headers in the same order.
			foreach (var v in fz229NOInfData)
			{
				if (v.DocKND == "1165014")
					continue;

				NomDoc += v.DocNumber + ",";
				KNDDoc += v.DocKND + ",";
				DataDoc += v.DocDate.ToString("dd.MM.yyyy") + ",";
			}
			if (NomDoc.EndsWith(",")) NomDoc = NomDoc.Substring(0, NomDoc.Length - 1);
			document.addXmlDocHeader(docNode, "НомФайлДок", NomDoc, true);
			if (KNDDoc.EndsWith(",")) KNDDoc = KNDDoc.Substring(0, KNDDoc.Length - 1);
			document.addXmlDocHeader(docNode, "КНД_Док", KNDDoc, true);
			if (DataDoc.EndsWith(",")) DataDoc = DataDoc.Substring(0, DataDoc.Length - 1);
			document.addXmlDocHeader(docNode, "ДатаФайлДок", DataDoc, true);

			document.updateDocContentXML(docNode.OwnerDocument);
		}

		private string generateAnswerSubject(bool isPositive)
		{
			return isPositive ? "Квитанция о приеме" : "Уведомление об отказе";
		}

		private Document534Base generateKvitDoc()
		{
			// A receipt needs the send-date confirmation from the incoming container; without it
			// an exception stops the answer.
			IUniFormDocument confirmDocUni = incomingContainer.getDocByType("подтверждениеДатыОтправки");
			if (confirmDocUni == null) throw new Exception("В пришедшем требовании отсутствует Подтверждение Даты Отправки - квитанция сформирована не будет!");
			var kvit = new KvitFZ229Doc(infSoob, (UniFormDocument)confirmDocUni);
			kvit.origContainer = incomingContainer;
			return kvit;
		}

		private Document534Base generateUODoc()
		{
			IUniFormDocument confirmDocUni = incomingContainer.getDocByType("подтверждениеДатыОтправки");

			// The rejection carries the error code, message and exception that processIncoming
			// stored.
			var rej = new RejectionFZ229Doc(infSoob, (UniFormDocument)confirmDocUni);
			if (confirmDocUni == null) throw new Exception("В пришедшем требовании отсутствует Подтверждение Даты Отправки - отказ сформирован не будет!");
			rej.origContainer = incomingContainer;
			rej.ErrorCode = this.errorCodeForIncoming;
			rej.ErrorMsg = this.errorMsgForIncoming;
			rej.InnerException = this.errorException;
			return rej;
		}

		/// <summary>
		/// Filled by parseMainDocument1 and read by both answer builders, so parsing must come
		/// first.
		/// </summary>
		protected FZ229InfSoobDoc infSoob = null;
	}
}
