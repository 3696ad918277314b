/*
 * Adds the actions of a reconciliation book document: creating invitations to reconcile with
 * contragents, comparing the book with other books or with extracts tied to invitations, closing
 * the book, building a report and checking contragents. performAction routes each action name to a
 * perform method, and isActionEnabled gates those actions on the document state and the FINISHED
 * ext state. The perform methods read the book stream through a parser from getParser, build an
 * XML result, show it in the viewer and offer to save it through saveGeneratedFile. Invitation
 * creation resolves each contragent with findRecipient, which walks local abonent records and the
 * portal client, and keeps the found abonent in the recipient field that findContragent reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Courier.NET.DB;
using Courier.NET.engine;
using System.IO;
using System.Windows.Forms;
using MelveLin.GUI;
using System.Xml;
using Courier.NET;
using Courier.NET.GUI;
using CourierPluginSverka.util;
using System.Text;
using System.Globalization;
using CourierPluginNalogPFR.standard_plugins;
using MelveLin.util;
using CourierPluginSverka.documents;
using MelveLin.network;
using MelveLin.engine;
using MelveLin.mns;
using CourierPluginNalogPFR.Utils;
using Nalog534 = CourierPluginNalogPFR.standard_plugins.nalog534;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;

namespace CourierPluginSverka.plugins
{
	/// <summary>
	/// Subclasses supply the book parser, the local participant role and how buyer and vendor
	/// details are built for an invitation; the action flow itself is shared here.
	/// </summary>
	public abstract class SverkaKnigaDocPlugin:SverkaDocPlugin
	{
		/// <summary>
		/// Set by performCreateInvitation for each contragent in turn; findContragent reads it, so
		/// it is only usable after a contragent has been resolved.
		/// </summary>
		protected CourierAbonent recipient;
        /// <summary>
        /// One portal client shared by every findRecipient call; its Url is reassigned from the
        /// SverkaParams setting at the start of each lookup.
        /// </summary>
        private SOEDHttpPortalClient client = new SOEDHttpPortalClient();
		/// <summary>
		/// Names of the document header columns for the contragent INN, KPP and name; this class
		/// only reads them, passing them to the selection form, the report creator and the SQL
		/// built in getExistingInvitationsForBook.
		/// </summary>
		protected string innContragentHeader;
		protected string kppContragentHeader;
		protected string nameContragentHeader;

		/// <summary>
		/// Callers request a parser for each separate parse run and then read its vypiski and
		/// MaxFoundDate, so runs stay apart only if each call returns a fresh instance.
		/// </summary>
		protected abstract KnigaSaxParser getParser();
		/// <summary>
		/// Written into the Role of every generated invitation.
		/// </summary>
		protected abstract string getLocalParticipantRole();

		// Создание приглашения по данным контрагента:
		// Нам передается текстовый идентификатор контрагента, а нам нужно будет его найти
		// при необходимости получив информацию по нему с сервера...
		protected abstract Nalog534.Documents.AbonentInfo findVendor(string inn, string kpp);
		// Нам передается текстовый идентификатор контрагента, а нам нужно будет его найти
		// при необходимости получив информацию по нему с сервера...
		protected abstract Nalog534.Documents.AbonentInfo findBuyer(string inn, string kpp);

		/// <summary>
		/// Fixes the document type and code of the book and turns off editing and format checking
		/// for it.
		/// </summary>
		protected override void init()
		{
			docType = SVERKA_DOC_TYPE;
			code = SVERKA_KNIGA_CODE;
			isEditApplicable = false;
			isFormatCheckApplicable = false;
		}


		/// <summary>
		/// Only CREATE_INVITE_TO_SVERKA is added to what the base class advertises.
		/// </summary>
		public override bool isActionAdvertised(string actionName)
		{
			if(actionName == "CREATE_INVITE_TO_SVERKA")
			{
				return true;
			}
			return base.isActionAdvertised(actionName);
		}

		public override bool isActionEnabled(string actionName)
		{
			// Actions that build on the book need a stored document whose ext state is not
			// FINISHED, so they are disabled after performCloseBook; the report and the contragent
			// check only need STORED, and VIEW_SPECIAL is always enabled.
			if(actionName == "CREATE_INVITE_TO_SVERKA" ||
				actionName == "SVERKA_COMPARE_BOOKS" ||
				actionName == "SVERKA_COMPARE_BOOK_WITH_EXTRACTS" ||
				actionName == "SVERKA_BOOK_FINISH")
			{
				return ((document.state == "STORED") && (document.extState != "FINISHED"));
			}
			else if(actionName == "SVERKA_BOOK_REPORT" ||
				actionName == "CHECK_NDS_CONTRAGENTS")
			{
				return (document.state == "STORED");
			}
			else if(actionName == "VIEW_SPECIAL")
			{
				return true;
			}
			return base.isActionEnabled(actionName);
		}

		/// <summary>
		/// CHECK_NDS_CONTRAGENTS and VIEW_SPECIAL report success whatever their handler does, and
		/// any name not matched here falls through to the base plugin.
		/// </summary>
		public override bool performAction(string actionName, string parameter, params object[] targets)
		{
			if(actionName == "CREATE_INVITE_TO_SVERKA")
			{
				return performCreateInvitation(parameter);
			}
			else
				if(actionName == "SVERKA_COMPARE_BOOKS")
				{
					return performCompareBooks(parameter);
				}
				else
					if(actionName == "SVERKA_COMPARE_BOOK_WITH_EXTRACTS")
					{
						return performCompareBookAndExtracts(parameter);
					}
					else
						if(actionName == "SVERKA_BOOK_FINISH")
						{
							return performCloseBook(parameter);
						}
						else
							if(actionName == "SVERKA_BOOK_REPORT")
							{
								return performReport(parameter);			
							}
							else
								if(actionName == "CHECK_NDS_CONTRAGENTS")
								{
									performCheckContragents();
									return true;									
								}
								else
									if(actionName == "VIEW_SPECIAL")
									{
										performViewSpecial(parameter);
										return true;
									}
			return base.performAction(actionName, parameter, targets);
		}

		/// <summary>
		/// Delegates to the edit plugin registered for this document only when it is a
		/// SverkaKnigaEditDocPlugin; for any other plugin or none, nothing happens.
		/// </summary>
		protected void performViewSpecial(string parameter)
		{
			SverkaKnigaEditDocPlugin p = CourierEngine.Instance.PluginsManager.getEditDocPlugin(document) as SverkaKnigaEditDocPlugin;
			if(p == null)
				return;
			p.view(parameter);
		}

		private void performCheckContragents()
		{
            // Исключаем из книги своего НП, чтоб не трогали его при проверке
            FnsNboChecker.myINN = engine.LocalOrganization.code;

			bool isOK;
			int countTotal = 0;
			// The progress form closes only after the stream is disposed; the result message
			// quotes countTotal as set by the checker, so the failure text gives the total
			// checked, not the number that failed.
			GenericArmGUI.showProgressForm("Проверка контрагентов...");
			using(Stream stream = document.getStream())
			{
				bool isOldStyle = false;
				isOK = FnsNboChecker.checkContragents(stream, document.filename, out isOldStyle, out countTotal);
			}

			GenericArmGUI.hideProgressForm();
			if(isOK)
				CourierGUI.Instance.showMessage("Все контрагенты (" + countTotal.ToString() + ") успешно прошли проверку!");
			else
				CourierGUI.Instance.showErrorMessage("Часть контрагентов (из " + countTotal.ToString() + ") не прошла проверку!");
		}

		/// <summary>
		/// Builds a report from this book with a fresh parser and the header column names, shows it
		/// as XML in code page 1251 and, if the user agrees, saves it as a related message under
		/// the diff protocol code; a null report returns false with nothing shown.
		/// </summary>
		private bool performReport(string parameter)
		{
			KnigaReportCreator reportCreator = new KnigaReportCreator();
			reportCreator.innContragentHeader = innContragentHeader;
			reportCreator.kppContragentHeader = kppContragentHeader;
			reportCreator.nameContragentHeader = nameContragentHeader;
			reportCreator.parser = getParser();
			SverkaBookReportXmlDocument report = reportCreator.generateReport(document);
			if(report == null)
				return false;
			byte[] xml = XmlUtil.getXmlByteArray(report.getXmlDocument(), Encoding.GetEncoding(1251), false, " ");

			// Closes any open progress form before the viewer appears.
			GenericArmGUI.hideProgressForm();
			MNSFileViewerUtil.viewXMLMNSFile(report.idFile+".xml", xml, true, "");
			if (CourierGUI.Instance.showConfirmDlg("Сохранить сгенерированный отчет (будет доступен в связанных сообщениях)?"))
			{
				saveGeneratedFile(report, xml, SVERKA_KNIGA_DIFF_PROTOCOL_CODE, "Отчет по книге");
			}
			return true;
		}

		/// <summary>
		/// Marks the book FINISHED first, which disables the compare, invite and finish actions,
		/// then cancels every non-deleted outgoing invitation whose ИмяКниги header equals this
		/// book's file name.
		/// </summary>
		private bool performCloseBook(string parameter)
		{
			document.updateDocExtState("FINISHED");
			// Также все созданные по этой книге приглашения отменяем...
			string sql = "SELECT * FROM ${V_OUT_DOCS} WHERE DT_TYPE='Сверка' AND DT_CODE='Приглашение' AND DOC_STATE<>'DELETED'";
			// ${V_OUT_DOCS} is resolved to the outgoing documents view, the ИмяКниги header is
			// joined in as a column, and the query is wrapped so it can be filtered on that column
			// with the file name as @param1.
			sql = GenericArmFolders.resolveVariables(sql);
			string hdrs = "ИмяКниги";
			 sql = CourierEngine.Instance.dbAdapter.joinDocHeadersToQuery(sql, hdrs.Split(','));
			sql = "SELECT * FROM(" + sql + ") TT WHERE [ИмяКниги]=@param1";
			List<CourierDocument> invs = CourierDocument.select<CourierDocument>(sql, new object[] { document.filename });
			foreach(var i in invs)
			{
				// CANCELLED is applied through the state priority function rather than set
				// directly.
				i.updateExtStateByPriority("CANCELLED", getStatePriority, true);
			}
			return true;
		}

		/// <summary>
		/// Lets the user pick invitations, groups them by period, parses the book once per period
		/// for the contragents of that period, and compares the book-side extract with the
		/// contragent's extract for each invitation. Results go into one protocol with a Период
		/// element per period and one element per invitation carrying its status, extract details
		/// and differences.
		/// </summary>
		private bool performCompareBookAndExtracts(string parameter)
		{
			string q = document.getXmlDocHeader(document.getDocumentXmlNode(), "Квартал");
			// en-US only serves as a fixed culture for ParseExact with the dd.MM.yyyy pattern.
			CultureInfo en = CultureInfo.GetCultureInfo("en-US");

			// Выбираем приглашения по тем контрагентам, которые фигурируют в книге
			Dictionary<string, HashSet<string>> contragentsByPeriod = new Dictionary<string, HashSet<string>>();
			// Both dictionaries share the period key "start-end" built from each invitation's
			// Начало and Конец headers: one holds the contragent keys the parser must collect for
			// that period, the other the invitations to compare against.
			Dictionary<string, List<CourierDocument>> invitationsByPeriod = new Dictionary<string, List<CourierDocument>>();
			SverkaBookExtrCmpXmlDocument xmlDocument = new SverkaBookExtrCmpXmlDocument();
			Nalog534.Documents.AbonentInfo localInfo = CourierEngine.Instance.LocalOrganization.getAbonentInfo();
			xmlDocument.Sender = xmlDocument.Recipient = localInfo;
			xmlDocument.generateXml();
			XmlNode sverkaNode = xmlDocument.getSverkaNode();
			XmlUtil.setAttrValue(sverkaNode, "ИмяКниги", document.filename);
			XmlUtil.setAttrValue(sverkaNode, "Квартал", q);

			SelectInvitationForm form = new SelectInvitationForm();
			form.Quater = q;
			form.innContragentHeader = innContragentHeader;
			form.kppContragentHeader = kppContragentHeader;
			form.nameContragentHeader = nameContragentHeader;
			using (form)
			{
				form.refreshBooksList();
				// A null list means the form was cancelled and returns false; an empty list
				// returns true without showing any protocol.
				List<CourierDocument> invs = form.selectItems<CourierDocument>();
				if (invs == null)
					return false;

				foreach (CourierDocument inv in invs)
				{
					string fromDate = inv.getDBField("Начало");
					string toDate = inv.getDBField("Конец");
					string contragentInn = inv.getDBField(innContragentHeader);
					string contragentKpp = inv.getDBField(kppContragentHeader);
					string contragentName = inv.getDBField(nameContragentHeader);
					// Example: an invitation with INN 1234567890 and KPP 123456789 gives
					// contragentKey 1234567890_123456789; without a KPP the key is the INN alone.
					// The same form is used later to index parser.vypiski, so both places must
					// build it identically.
					string periodKey = fromDate + "-" + toDate;
					string contragentKey = contragentInn;
					if (!string.IsNullOrEmpty(contragentKpp))
						contragentKey += "_" + contragentKpp;
					// The two dictionaries are filled together, so a period key present in one is
					// always present in the other.
					if (!contragentsByPeriod.ContainsKey(periodKey))
					{
						contragentsByPeriod.Add(periodKey, new HashSet<string>());
						invitationsByPeriod.Add(periodKey, new List<CourierDocument>());
					}
					if (!contragentsByPeriod[periodKey].Contains(contragentKey))
						contragentsByPeriod[periodKey].Add(contragentKey);
					invitationsByPeriod[periodKey].Add(inv);
				}

				foreach (string periodKey in contragentsByPeriod.Keys)
				{
					// Each period gets its own parser, filled only with the contragents selected
					// for that period.
					KnigaSaxParser parser = getParser();
					// Dates in dd.MM.yyyy contain no '-', so the split gives exactly start and
					// end; an empty start is passed to the parser as null, while the end must
					// parse or ParseExact throws.
					string[] periodBounds = periodKey.Split('-');
					DateTime? periodStart;
					if (!string.IsNullOrEmpty(periodBounds[0]))
						periodStart = DateTime.ParseExact(periodBounds[0], "dd.MM.yyyy", en);
					else
						periodStart = null;
					DateTime periodEnd = DateTime.ParseExact(periodBounds[1], "dd.MM.yyyy", en);

					GenericArmGUI.showProgressForm("Сбор сведений из книги за период " + periodKey + "...", -1);
					XmlElement periodElm = XmlUtil.AppendNode(sverkaNode, "Период", null);
					XmlUtil.setAttrValue(periodElm, "Начало", periodBounds[0]);
					XmlUtil.setAttrValue(periodElm, "Конец", periodBounds[1]);
					// Used only to turn each invitation's ext state into the text of its Статус
					// attribute.
					VerboseExtDocStatePlugin dp = new VerboseExtDocStatePlugin();

					using (Stream stream = document.getStream())
					{
						// The book is reread from a new stream for each period, filtered to that
						// period's contragent keys and dates.
						parser.parse(stream, contragentsByPeriod[periodKey], null, periodStart, periodEnd);
					}

					foreach (CourierDocument inv in invitationsByPeriod[periodKey])
					{
						// Контрагент, его документ и состояние
						XmlElement svrOutgoingInvitationElm = XmlUtil.AppendNode(sverkaNode, SVERKA_INVITATION_DOC_CODE, null);
						// These attributes go on the invitation element, so each invitation in a
						// period keeps its own values.
						XmlUtil.setAttrValue(svrOutgoingInvitationElm, "ИмяФайла", inv.filename);
                        // Дата приглашения
                        InvitationXmlDocument curInvitation = new InvitationXmlDocument();
                        curInvitation.parse(inv.getDocContent());
                        XmlUtil.setAttrValue(svrOutgoingInvitationElm, "ДатаПриглашения", curInvitation.DocDate.ToString("dd.MM.yyyy"));
						XmlUtil.setAttrValue(svrOutgoingInvitationElm,"Статус", dp.formatLine(inv.extState, inv));

						string contragentInn = inv.getDBField(innContragentHeader);
						string contragentKpp = inv.getDBField(kppContragentHeader);
						string contragentInnKpp = contragentInn;
						if (!string.IsNullOrEmpty(contragentKpp))
							contragentInnKpp += "_" + contragentKpp;
						byte[] sourceFile = null;
						string vypFileName = "";
						// The first extract attached to the invitation is taken; for incoming
						// invitations it may be replaced below.
						List<CourierAttachment> attachs = inv.getAttachments(SVERKA_VYPISKA_DOC_CODE);
						if (attachs.Count > 0)
						{
							sourceFile = attachs[0].getFile();
							vypFileName = attachs[0].FileName;
						}

						// Если приглашение входящее
						// (наши ОТВЕТЫ по исходящим приглашениям)
						// то выписки для них обычно в приглашении и не содержатся, ищем отдельно
						if (inv.isIncoming)
						{
							// Выписку ищем среди исходящих, у которых исходное сообщение - это сообщение
							// о том, какие счет фактуры в книге нам нужно сверять
							string sql3 = "SELECT * FROM ${V_OUT_DOCS} WHERE DOC_SENDER_ABN_ID=@param1 AND DT_TYPE='Сверка' AND DT_CODE='Выписка' AND DOC_STATE<>'DELETED' AND DOC_PURGED=0 AND DOC_ORIG_REL_DOC_ID=@param2";
							// The query looks for the local organization's outgoing Выписка whose
							// original related document is this invitation; the first row found
							// replaces any attachment.
							sql3 = GenericArmFolders.resolveVariables(sql3);
							List<CourierDocument> vyps = CourierDocument.select<CourierDocument>(sql3, new object[]{ CourierEngine.Instance.LocalOrganization.Id ,inv.Id });
							if (vyps.Count > 0)
							{
								sourceFile = vyps[0].getFile();
								vypFileName = vyps[0].filename;
							}
						}
                        if (sourceFile == null)
						{
							CourierGUI.Instance.showWarningMessage("Для приглашения " + inv.filename + " не обнаружена выписка, пропускаем!");
							XmlUtil.setAttrValue(svrOutgoingInvitationElm, SVERKA_RESULT_DOC_CODE, "Для приглашения " + inv.filename + " не обнаружена выписка, пропускаем!");
						}
						else
						{
							GenericArmGUI.showProgressForm("Сверка с приглашением " + inv.filename + "...", -1);
							RennefenLogger.info("Сверка с приглашением " + inv.filename + "...");

							XmlUtil.setAttrValue(svrOutgoingInvitationElm, "ИмяВыписки", vypFileName);
							// The other party is the sender of an incoming invitation and the
							// recipient of an outgoing one; its details are written under
							// КонтрагентЮЛ or КонтрагентФЛ.
							CourierAbonent vypAbnt = inv.isIncoming?(inv.sender):(inv.recipient);
							vypAbnt.getAbonentInfo().appendAbonentInfoXML(svrOutgoingInvitationElm, "КонтрагентЮЛ", "КонтрагентФЛ", true, false);

							// Сверка состоит из двух шагов: сначала мы подготовим выписку из книги за нужный период.
							// Затем мы распарсим полученный файл и сравним обе выписки.
							VypiskaXmlDocument vypiska1 = parser.vypiski[contragentInnKpp];
							// vypiska1 is the book side built by the period parser from its
							// collected rows; vypiska2 is parsed from the contragent's file. The
							// lookup expects the parser to have produced an extract under
							// contragentInnKpp.
							vypiska1.generateXml();
							VypiskaXmlDocument vypiska2 = new VypiskaXmlDocument();
							vypiska2.parse(sourceFile);
							// In dev mode both extracts are written to the temp folder with a GUID
							// in the name, so repeated runs do not overwrite each other.
							if (GenericArmEngine.devMode)
							{
								System.IO.File.WriteAllBytes(GenericArmEngine.TempPath + "/vyp1_" + contragentInnKpp + "_" + TextUtils.getGUIDNoDashes() + ".xml", vypiska1.getXmlContent());
								System.IO.File.WriteAllBytes(GenericArmEngine.TempPath + "/vyp2_" + contragentInnKpp + "_" + TextUtils.getGUIDNoDashes() + ".xml", vypiska2.getXmlContent());
							}
							XmlUtil.setAttrValue(svrOutgoingInvitationElm, "ДатаВыписки", vypiska2.DocDate.ToString("dd.MM.yyyy"));
							XmlUtil.setAttrValue(svrOutgoingInvitationElm, "КодыОпераций", TextUtils.getCommaSeparatedList(vypiska2.OperationCodes, false, ","));
							VypiskaComparer comparer = new VypiskaComparer();
							// An empty list from the comparer means the extracts match and only ОК
							// is written; otherwise each difference text becomes a Расхождение
							// element.
							List<string> lst = comparer.compare(vypiska1, vypiska2);
							XmlUtil.setAttrValue(svrOutgoingInvitationElm, SVERKA_RESULT_DOC_CODE, (lst.Count == 0) ? "ОК" : "Найдены различия");
							if (lst.Count > 0)
							{
								XmlElement elm = XmlUtil.AppendNode(svrOutgoingInvitationElm, "СписокРасхождений", null);
								foreach (string s in lst)
								{
									XmlUtil.AppendNode(elm, "Расхождение", s);
								}
							}
						}
					}

					// Runs inside the period loop, once for each period key.
					byte[] xmlResult = XmlUtil.getXmlByteArray(xmlDocument.getXmlDocument(), Encoding.GetEncoding(1251), false, " ");

					GenericArmGUI.hideProgressForm();
					MNSFileViewerUtil.viewXMLMNSFile(xmlDocument.idFile + ".xml", xmlResult, true, "");
					if (CourierGUI.Instance.showConfirmDlg("Сохранить результаты как протокол сравнения (будет доступен в связанных сообщениях)?"))
					{
						saveGeneratedFile(xmlDocument, xmlResult, SVERKA_KNIGA_DIFF_PROTOCOL_CODE, "Протокол сравнения книги с выписками");
					}
				}
			}
			return true;
		}


		/// <summary>
		/// Compares this book with books the user selects, always by headers and, in full mode, by
		/// parsed contents, listing the differences under one element per selected book in a
		/// protocol that is shown and optionally saved.
		/// </summary>
		protected bool performCompareBooks(string parameter)
		{
			string q = document.getXmlDocHeader(document.getDocumentXmlNode(), "Квартал");
			List<CourierDocument> books;
			using (SelectBookForm form = new SelectBookForm())
			{
				form.Text = "Выберите книги для сравнения";
				form.invquater = q;
				// For a purchase book the contragent in the candidate books is treated as the
				// vendor; selectCondition keeps the current document out of the list.
				form.isContragentVendor = (document.Code == SVERKA_KNIGA_POKUPOK_CODE);
				form.selectCondition = (book) => { return (book.Id != document.Id); };
				form.refreshBooksList();
				books = form.selectItems<CourierDocument>();
				if (books == null)
					return false;
			}
            // Answering Yes to the quick comparison clears fullMode, so only headers are compared;
            // No runs the slower content comparison.
            bool fullMode = !CourierGUI.Instance.showConfirmDlgYesNo("Провести быстрое сравнение (только по итоговым цифрам)?\r\nПри нажатии 'Нет' будет проведено более тщательное (медленное) сравнение.", null);

			SverkaBooksCmpXmlDocument xmlDocument = new SverkaBooksCmpXmlDocument();
			Nalog534.Documents.AbonentInfo localInfo = CourierEngine.Instance.LocalOrganization.getAbonentInfo();
			xmlDocument.Sender = xmlDocument.Recipient = localInfo;
			XmlDocument xml = xmlDocument.generateXml();
			XmlNode sverkaNode = xmlDocument.getSverkaNode();
			XmlUtil.setAttrValue(sverkaNode, "ИмяКниги", document.filename);
			XmlUtil.setAttrValue(sverkaNode, "Квартал", q);
			// Requires a creation date on this document; Value on a null DateTime? throws.
			XmlUtil.setAttrValue(sverkaNode, "ДатаИмпорта", document.createDate.Value.ToString("dd.MM.yyyy"));

			KnigaSaxParser parser = getParser();
			GenericArmGUI.showProgressForm("Разбор книги " + document.filename);
			// In quick mode this book is not parsed; its parser is only read by the full-mode
			// comparison below.
			if (fullMode)
				using (Stream stream = document.getStream())
					parser.parse(stream,null,null,null,null);
			XmlNode thisBook = document.getDocumentXmlNode();
            // Every selected book is parsed in both modes; headers are always compared and parsed
            // contents only in full mode, with all differences added as Расхождение elements under
            // that book.
            foreach (CourierDocument book in books)
            {
                GenericArmGUI.showProgressForm("Сравнение с книгой " + book.filename);
                KnigaSaxParser anotherParser = getParser();
                anotherParser.parse(book.getStream(), null, null, null, null);
                XmlElement svrResultKnigaElm = XmlUtil.AppendNode(sverkaNode, SVERKA_KNIGA_CODE, null);
                XmlUtil.setAttrValue(svrResultKnigaElm, "ИмяКниги", book.filename);
                XmlUtil.setAttrValue(svrResultKnigaElm, "ДатаИмпорта", book.createDate.Value.ToString("dd.MM.yyyy"));
                KnigaComparer comparer = new KnigaComparer();
                List<string> diff = comparer.compareHeaders(thisBook, book.getDocumentXmlNode());
                if (fullMode)
                    diff.AddRange(comparer.compare(parser, anotherParser));
                foreach (string s in diff)
                {
                    XmlUtil.AppendNode(svrResultKnigaElm, "Расхождение", s);
                }
			}

			GenericArmGUI.hideProgressForm();
			byte[] xmlResult = XmlUtil.getXmlByteArray(xml, Encoding.GetEncoding(1251), false, " ");

            MNSFileViewerUtil.viewXMLMNSFile(xmlDocument.idFile + ".xml", xmlResult, true, "");
			if (CourierGUI.Instance.showConfirmDlg("Сохранить результаты как протокол сравнения (будет доступен в связанных сообщениях)?"))
			{
				saveGeneratedFile(xmlDocument, xmlResult, SVERKA_KNIGA_DIFF_PROTOCOL_CODE, "Протокол сравнения книг");
			}
			return true;
		}

		/// <summary>
		/// Parses the whole book, lets the user pick contragents and a period, resolves each
		/// contragent, reparses the book filtered to them, then creates one invitation with an
		/// extract per contragent through the registered create plugin. Skipped contragents are
		/// reported together, and a single created invitation opens in the wizard.
		/// </summary>
		private bool performCreateInvitation(string parameter)
		{
			// Cleared first so that afterwards ExtraData holds the last invitation created, or
			// stays null if none was.
			ExtraData = null;
			KnigaSaxParser parser = getParser();
			using (Stream stream = document.getStream())
			{
				if (parser == null)
					throw new Exception("Не обнаружен специфический парсер для данной книги!");
				// This full parse feeds the selection form and MaxFoundDate; a second, filtered
				// parse below produces the extracts.
				parser.parse(stream, null, null, null, null);
			}
			List<string> contragentsINNs = new List<string>();
			List<string> operationCodes = new List<string>();
			DateTime? periodStart, periodEnd;
			string[] pars;
			bool addVypiska, updateCAInfo;
			// Tags of invitations already made from this book, given to the form as
			// grayedContragents.
			HashSet<string> existingInvitations = getExistingInvitationsForBook(document.filename);
			using (GenerateSverkaInvitationForm form=new GenerateSverkaInvitationForm())
			{
				form.document = document;
				form.grayedContragents = existingInvitations;
				// A parameter is read as quarter number and year separated by '-'; without one,
				// the quarter string comes from the latest date found in the book. int.Parse
				// throws on a malformed part.
				if(!string.IsNullOrWhiteSpace(parameter))
				{					
					pars = parameter.Split('-');					
				}
				else
				{
					// Квартал определяем по последней дате, обнаруженной в книге
					using(Stream stream = document.getStream())
					{
						pars = VypiskaComparer.getQuater(parser.MaxFoundDate).Split('-');
					}
				}
				form.QuaterNum = int.Parse(pars[0]);
				form.PeriodYear = int.Parse(pars[1]);
				form.IsQuaterPredefined = true;
				// selectINNs returns tags, each an INN or INN_KPP; period bounds, operation codes
				// and both checkbox states are read before the form is disposed.
				contragentsINNs = form.selectINNs(parser);
				periodStart = form.PeriodStart;
				periodEnd = form.PeriodEnd;
				operationCodes=form.getOperCodes();
				addVypiska = form.AddVypiskaCheckbox.Checked;
				updateCAInfo = form.UpdateCAInfoCheckbox.Checked;
			}

			// A null or empty selection means there is nothing to create and returns false.
			if(contragentsINNs==null || contragentsINNs.Count==0)
				return false;
			HashSet<string> hInns = new HashSet<string>();
			HashSet<string> multibranchInns = new HashSet<string>(); 
			// Duplicate tags are dropped so each contragent is resolved once.
			foreach(string s in contragentsINNs)
				if(!hInns.Contains(s))
					hInns.Add(s);

			StringBuilder errors=new StringBuilder();
			using(Stream stream=document.getStream())
			{
				if(parser==null)
                    throw new Exception("Не обнаружен специфический парсер для данной книги!");
				HashSet<string> newInns=new HashSet<string>();				
				foreach(string tag in hInns)
				{
                    string code = tag;
                    string multibranchTag = tag;
                    string extraKpp = "";
                    // The tag is split at its first '_' only when it is past position 0:
                    // 1234567890_123456789 gives code 1234567890 and extraKpp 123456789, while a
                    // tag without '_' is the INN with an empty KPP.
                    int extraKppPos =code.IndexOf("_");
                    if (extraKppPos>0)
                    {
                        code = tag.Substring(0, extraKppPos);
                        extraKpp = tag.Substring(extraKppPos+1);
                    }
                    GenericArmGUI.showProgressFormWithCancel("Обновление информации по абоненту " + code + " " + extraKpp, -1);
                    
					// The portal is queried only when the UpdateCAInfo checkbox is set; the
					// offline lookup in the generation loop finds only local records, such as
					// those stored here.
					recipient = findRecipient(code, extraKpp, updateCAInfo);
					// A recipient with KPP 000000000 is handled as multi-branch: only the first
					// tag of that INN is kept, rewritten as INN_000000000 so one extract covers
					// all its KPPs, and later tags with the same INN are skipped.
					if(recipient!=null && (recipient.getExtProperty("КПП")=="000000000"))
					{
                        //Не учитывать КПП для контрагентов - многофилиалов
                        if (multibranchInns.Contains(recipient.code))
                        {
                            RennefenLogger.infoDevMode("Пропускаем контрагента " + code + " " + extraKpp + ", так как уже взяли многофилиального!");
                            continue;
                        }
                        CourierGUI.Instance.showMessage("Абонент " + recipient.Name + " ИНН: "+recipient.code +" является многофилиальной организацией, выписка будет сформирована по всем КПП!");
                        //получаем КПП из объекта Абонента, а не из тэга КонтрагентНН книги
                        extraKpp = recipient.getExtProperty("КПП");
                        multibranchTag = code + "_" + extraKpp;
						newInns.Add(multibranchTag);
                        multibranchInns.Add(code);
                        continue;
					}
					else if(recipient==null)
					{
						// Contragents not found are collected in errors and shown together after
						// generation.
						errors.AppendLine("Контрагент с ИНН "+code + (string.IsNullOrEmpty(extraKpp)?"":(" и КПП "+extraKpp))+" не найден на сервере.");
						continue;
					}
					newInns.Add(tag);
				}
				// Second parse over the same stream, restricted to the accepted tags, the chosen
				// operation codes and the period; its vypiski keys drive invitation generation.
				parser.parse(stream, newInns, new HashSet<string>(operationCodes), periodStart, periodEnd);
				GenericArmGUI.showProgressFormWithCancel("Генерация приглашений...", -1);
				int count = parser.vypiski.Keys.Count;
				int current = 0;
				int done = 0;
				CourierDocument selectedInvitation = null;
				/////////////////////////////////Генерация приглашений
				foreach(string bookInnKpp in parser.vypiski.Keys)
				{
					current++;
					// Progress is current*100/count, e.g. 3 of 8 gives 37; a true return means the
					// user cancelled, which stops generation but keeps invitations already
					// created.
					if(GenericArmGUI.showProgressFormWithCancel("Генерация приглашения "+bookInnKpp.Replace("_", " "), current*100/count))
					{
						break;
					}
					
					string inn = bookInnKpp;
					string kpp = "";
					int innKppPos = inn.IndexOf("_");
					if(innKppPos>0)
					{
						inn = bookInnKpp.Substring(0, innKppPos);
						kpp = bookInnKpp.Substring(innKppPos+1);
					}
					// Offline lookup against the records resolved in the first pass; a key with no
					// usable local record throws here and ends the whole loop.
					recipient = findRecipient(inn, kpp, false);
					if(recipient==null)
						throw new Exception("Не удалось обнаружить контрагента!");
					////////////Создание тела приглашения
					Nalog534.Documents.AbonentInfo buyer = findBuyer(inn, kpp);
					Nalog534.Documents.AbonentInfo vendor = findVendor(inn, kpp);
					// The create plugin for the current invitation version is filled with
					// contragent, recipient, taxpayer, invitation and extract before createDoc is
					// called.
					ICreateDocPlugin cp = engine.PluginsManager.getCreateDocPlugin(SVERKA_DOC_TYPE, SVERKA_INVITATION_DOC_CODE, CURRENT_INVITATION_VERSION);
					// This assumes the registered create plugin is a CreateInvitationDocPlugin.
					// Otherwise invitationCreator is null and the next line throws.
					CreateInvitationDocPlugin invitationCreator = cp as CreateInvitationDocPlugin;
					invitationCreator.Contragent = recipient;
					InvitationXmlDocument invitation = new InvitationXmlDocument();
					invitation.Recipient = recipient.getAbonentInfo();
					invitation.Sender = engine.LocalOrganization.getAbonentInfo();
					invitation.Buyer = buyer;
					invitation.Vendor = vendor;
					invitation.Role = getLocalParticipantRole();
					VypiskaXmlDocument vypiska = parser.vypiski[bookInnKpp];
					invitation.periodStart = vypiska.periodStart;
					invitation.periodEnd = vypiska.periodEnd;
					invitation.softwareVersion = GenericArmEngine.ProductName + " " + GenericArmEngine.ProductVersion;
					invitation.OperationCodes = vypiska.OperationCodes;
					invitation.generateXml();
					invitationCreator.invitation = invitation;
					invitationCreator.Recipient = recipient;
					invitationCreator.Taxpayer = engine.LocalOrganization;
					////////////Создание тела приглашения

                    if (vypiska.sdelkiList.Count == 0)
                    {
                        // An empty extract is reported and skipped before createDoc, so no
                        // invitation document is stored for that contragent.
                        errors.AppendLine("Для контрагента " + recipient.Name + " " + (inn + " " + kpp).Trim() + " за выбранные период счета-фактуры отсутствуют, выписка пуста.");
                        continue;
                    }

					////////////Создание выписки
					vypiska.Buyer = invitation.Buyer;
					// The extract repeats the invitation's parties and records the book name and
					// book date it came from.
					vypiska.Vendor = invitation.Vendor;
					vypiska.Sender = invitation.Sender;
					vypiska.Recipient = invitation.Recipient;
					vypiska.BookFileName = document.filename;
					vypiska.BookFileDate = document.createDate.Value;
					vypiska.generateXml();
					invitationCreator.vypiska = vypiska;
					////////////Создание выписки

					////////////Создание приглашения
                    cp.createDoc();
					// After creation the book name and the attach-extract flag are written as
					// headers; ИмяКниги is the header getExistingInvitationsForBook and
					// performCloseBook filter on.
					CourierDocument invDoc = cp.getDocument() as CourierDocument;
					ExtraData = invDoc;
					XmlNode docNode = invDoc.getDocumentXmlNode();
					invDoc.addXmlDocHeader(docNode, "ИмяКниги", document.filename, true);
					invDoc.addXmlDocHeader(docNode, "ПриложитьВыписку", addVypiska ? "true" : "false", true);
					invDoc.updateDocContentXML(docNode.OwnerDocument);
					
					done++;
					selectedInvitation = invDoc;
					////////////Создание приглашения
				}
				string errorString = errors.ToString();
				if (!string.IsNullOrEmpty(errorString)) {
					CourierGUI.Instance.showWarningMessage("Следующие приглашения не созданы:\r\n" + errorString);
				}
				GenericArmGUI.hideProgressForm();
				// The wizard opens only when exactly one invitation was created.
				if (done == 1) {
					runWizard(selectedInvitation, null);
				}
			}
			return true;
		}


		// Собрать все приглашения по текущей книге. Результат - множество тэгов (ИННКПП_Начало_Конец)
		// У кого такой тэг отсутствует в этой коллекции - для них можно создавать приглашение
		protected HashSet<string> getExistingInvitationsForBook(string bookName)
		{
			// Uses the same header join as performCloseBook, adding the period and contragent
			// columns, and keeps only the columns needed for the tag.
			string sql = "SELECT * FROM ${V_OUT_DOCS} WHERE DT_TYPE='Сверка' AND DT_CODE='Приглашение' AND DOC_STATE<>'DELETED'";
			sql = GenericArmFolders.resolveVariables(sql);
			string hdrs = "ИмяКниги,Начало,Конец,"+innContragentHeader+","+kppContragentHeader;
			sql = CourierEngine.Instance.dbAdapter.joinDocHeadersToQuery(sql, hdrs.Split(','));
			sql = "SELECT DOC_ID, [ИмяКниги], ["+innContragentHeader+"], [" + kppContragentHeader + "], [Начало], [Конец] FROM(" + sql + ") TT WHERE [ИмяКниги]=@param1";
			HashSet<string> result = new HashSet<string>();
			var data = DBHelper.executeQuery(sql, new object[] { bookName });			
			foreach(var row in data)
			{
				// Columns are read by upper-case names, so the row dictionaries must use
				// upper-case keys. Example: INN 1234567890, KPP 123456789, start S and end E give
				// 1234567890123456789_S_E; INN and KPP are joined without a separator here, unlike
				// the INN_KPP keys used elsewhere.
				string tag = getSafe(row, innContragentHeader.ToUpper()) + getSafe(row, kppContragentHeader.ToUpper()) + "_" + getSafe(row, "НАЧАЛО") + "_" + getSafe(row, "КОНЕЦ");
				if (!result.Contains(tag))
				{
					if (GenericArmEngine.devMode)
						RennefenLogger.info("Добавили для засеривания "+tag);
					result.Add(tag);
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the value as text, or an empty string when the column is missing or null, so a
		/// missing KPP simply drops out of the tag.
		/// </summary>
		private string getSafe(Dictionary<string, object> dic, string name)
		{
			object val;
			if (dic.TryGetValue(name, out val) && val != null)
				return val.ToString();
			return "";
		}

		/// <summary>
		/// Ignores both arguments and returns the local organization's info.
		/// </summary>
		protected Nalog534.Documents.AbonentInfo findLocalParticipant(string inn, string kpp)
		{
			return engine.LocalOrganization.getAbonentInfo();
		}

		/// <summary>
		/// Takes the current recipient's info and sets its inn and kpp to the given values;
		/// recipient must already be set.
		/// </summary>
		protected Nalog534.Documents.AbonentInfo findContragent(string inn, string kpp)
		{
			Nalog534.Documents.AbonentInfo result = recipient.getAbonentInfo();
			result.inn = inn;
			result.kpp = kpp;
			return result;
		}

		//Ищет контрагента с заданным ИНН и КПП. Если такового не обнаруживается - то идет проверка с пустым КПП
		private CourierAbonent findRecipient(string inn, string kpp, bool updateInfoOnline = true)
		{
            //Выбираем все записи контрагентов с заданным ИНН, отсортированные по порядку добавления.
            List<CourierAbonent> liResult = CourierAbonent.getAll<CourierAbonent>("ABN_CODE=@param1 AND ABN_TYPE='СверкаКонтрагент' AND ABN_DELETED=0", "ABN_ID ASC", new object[] { inn });
            //Из них выберем двух кандидатов на возвращение необходимого результата:
            //1. Запись с заданными ИНН и КПП
            CourierAbonent result = null;
            //2. НП с заданным ИНН и КПП многофилиальной организации
            CourierAbonent result_without_kpp = null; 

            // Looks for an unblocked local record with the exact KPP, falls back to an unblocked
            // multi-branch record, and, when updateInfoOnline is set, refreshes or adds the
            // contragent on the portal. A blocked final result is reported to the user and turned
            // into null.
            string SOEDHTTPPortalURL = engine.getSetting("SverkaParams", "SOEDHTTPPortalURL").Trim();
			client.Url = SOEDHTTPPortalURL;
			// isBlocked ends up holding the blocked state of the last exact-KPP record examined,
			// which later decides whether the fallback may be queried again on the portal.
			bool isStored;
			bool isBlocked = false;
			//проверяем все записи
			foreach (CourierAbonent a in liResult)
			{
				// Records come in ABN_ID order; the first unblocked exact-KPP match wins and stops
				// the loop, while the fallback is the last unblocked record with KPP 000000000.
				CourierAbonent ABN = a;
				string kppLoc = a.getExtProperty("КПП");
				string message = "", message_details = "";

				//Если это та запись, которую ищем, то запись не блокирована и действительна
				if (kppLoc == kpp)
				{
					if (updateInfoOnline)
					{
						RennefenLogger.infoDevMode("Обновляем с портала информацию по абоненту " + a.subjectIdentifier);
						ABN = CourierAbonent.updateContragentInfoIfNecessary(client, a, "УчастникСверки", out isStored, out message, out message_details);
						if (ABN == null)
							RennefenLogger.infoDevMode(message + " " + message_details);
						// When the portal reports ABN_NOT_FOUND the local record is marked blocked
						// and saved, and the loop moves on without also considering it as a
						// fallback.
						if (ABN == null && message_details.Contains("ABN_NOT_FOUND"))
						{
							CourierGUI.Instance.showWarningMessage("Абонент " + a.Name + " " + a.code + " " + kppLoc + " не обнаружен на сервере - скорее всего, он удален из базы портала. В локальной базе он будет отмечен как блокированный!");
							a.isBlocked = true;
							a.update();
							continue;
						}
					}
					// If the portal returned nothing for another reason, the local record is used
					// as it is.
					if (ABN == null)
						ABN = a;
					isBlocked = ABN.isBlocked;
					if (!ABN.isBlocked)
					{
						result = ABN;
						break;
					}
				}

				//Если блокирована - то не обновляем информацию о ней, чтобы не часто обращаться к порталу и эта запись нам в любом случае не нужна.
				if ((kppLoc == "000000000") && (ABN.isBlocked == false))
				{
					// Blocked records with KPP 000000000 are neither refreshed nor kept as
					// fallback.
					if (updateInfoOnline)
					{
						RennefenLogger.infoDevMode("Обновляем с портала информацию по абоненту " + a.subjectIdentifier);
						ABN = CourierAbonent.updateContragentInfoIfNecessary(client, a, "УчастникСверки", out isStored, out message, out message_details);
						if (ABN == null)
							RennefenLogger.infoDevMode(message + " " + message_details);
						if (ABN == null && message_details.Contains("ABN_NOT_FOUND"))
						{
							CourierGUI.Instance.showWarningMessage("Абонент " + a.Name + " " + a.code + " " + kppLoc + " не обнаружен на сервере - скорее всего, он удален из базы портала. В локальной базе он будет отмечен как блокированный!");
							a.isBlocked = true;
							a.update();
							continue;
						}
					}
					result_without_kpp = ABN;
				}
			}
			if ((result == null) && (result_without_kpp != null))
			{
				result = result_without_kpp;
			}
			bool m_isStored = false;
			// Если есть с КПП - предпочитаем его, обновляем данные с портала. Если нет - обновляем информацию с портала по текущей информации
			// но только если не блокирован, иначе похоже на недействительный контрагент - берем второй (КПП=000000000)
			if (updateInfoOnline && (result != null) && (result == result_without_kpp) && (isBlocked == false))
			{
				// Only when the fallback was chosen, updates are online and no blocked exact
				// record was seen, the portal is asked for the exact INN and KPP; if it returns
				// nothing the fallback stays.
				result = CourierAbonent.addOrUpdateContragent(client, inn, kpp, "УчастникСверки", "СверкаКонтрагент", out m_isStored, (inn.Length == 10)); // ИНН организаций - 10-значный, физиков - 12-значный
				if (result == null)
					result = result_without_kpp;
			}

			//Если не нашли - то добавляем такого на портале/возвращаем обнаруженного
			if(result==null)
			{
                // Offline, a contragent with no usable local record is reported as not found.
                if (updateInfoOnline == false)
                {//Закончили
                    return null;
                }
				result = CourierAbonent.addOrUpdateContragent(client, inn, kpp, "УчастникСверки", "СверкаКонтрагент", out m_isStored, (inn.Length == 10)); // ИНН организаций - 10-значный, физиков - 12-значный
                if (result!=null && result.isBlocked) 
                    if (updateInfoOnline) 
                        result = CourierAbonent.updateContragentInfoIfNecessary(client, result, "УчастникСверки", out isStored);
				// Если не добавили он сам вернул результат (или блокированный или нет, но найденный на портале)
				if(result==null && !m_isStored && inn.Length==10)
				{
                    // For a 10-digit INN that the portal neither returned nor stored with the
                    // given KPP, one more attempt is made with an empty KPP.
                    RennefenLogger.info("Не нашли с указанным КПП, ищем с пустым КПП...");
					result = CourierAbonent.addOrUpdateContragent(client, inn, "", "УчастникСверки", "СверкаКонтрагент", out m_isStored, true);
				}
			}
			else
			{
                // A record already chosen is refreshed from the portal only when online.
                if (updateInfoOnline)
				    result = CourierAbonent.updateContragentInfoIfNecessary(client, result, "УчастникСверки", out isStored);
			}

			// A blocked result, from any path, is turned into null after the warning, so callers
			// treat it as not found.
			if((result!=null) && (result.isBlocked))
			{
				GenericArmGUI.getInstance().showWarningMessage("Судя по данным портала, Контрагент " + result.Name + " [" + result.subjectIdentifier + "] заблокирован.\r\nЭто возможно, кроме прочего, в следующих ситуациях: НП перешел от одного УП к другому, обновление регистрационных данных находится на модерации.\r\nПри необходимости, уточните причины в Службе Технической Поддержки.");
				return null;
			}
			else
				return result;
		}
	}
}
