/*
 * Handles incoming exchange containers for the reconciliation workflow through five plugins
 * derived from SverkaExchangeIncomingDocPlugin: error messages, reconciliation denials,
 * reconciliation results, statements and invitations. Each plugin sets its codes and flags in init
 * and recognizes its main document by DocType. In processMainDoc (or parseMainDocument for errors)
 * each parses that content with a matching XML document class and writes the values as headers
 * into the incoming CourierDocument's XML. updateOriginalDocState then adds a history item to the
 * linked original document, and three of the plugins also move its external state through the
 * shared SverkaDocPlugin.getStatePriority rule. Fields filled while parsing are read later in
 * updateOriginalDocState, so parsing has to happen first.
 */
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;
using CourierPluginSverka.documents;
using CourierPluginSverka.util;
using System;
using System.Xml;
using MelveLin.util;
using System.IO;
using MelveLin.transport;
using Courier.NET.engine;
using Courier.NET.DB;

namespace CourierPluginSverka.plugins.exchange
{
    /// <summary>
    /// обрабатывает полученное сообщение об ошибке
    /// </summary>
    [CourierDocPlugin]
    public class ExchangeErrorDocPlugin : SverkaExchangeIncomingDocPlugin
    {
        /// <summary>
        /// Filled from /ошибка/описание in parseMainDocument and appended to errorMsgForIncoming in
        /// updateOriginalDocState; it stays empty if parsing has not run.
        /// </summary>
        protected string errorDescription = "";

        /// <summary>
        /// Error messages are treated as service messages that are not confirmed and do not require
        /// a matching original document.
        /// </summary>
        protected override void init() {
            base.init();
            code = "Ошибка";
            mainDocType = "сообщениеОбОшибке";
            isServiceMsg = true;
            isConfirmationNeeded = false;
            exchangeTypeCode = "07";
            transactionType = "СообщениеОбОшибке";
            transactionTypeCode = "01";
            mainDocTypeCode = "01";
            originalDocNeeded = false;
        }

        /// <summary>
        /// Finds the attached description of the rejected package and returns the исходноеИмяФайла
        /// attribute of its first документ element. If the description is absent, has no such
        /// element, or decompressing or parsing throws, the placeholder "[Не определено]" is
        /// returned and only a warning is logged. For example, a description that lists two
        /// documents yields the first one's file name.
        /// </summary>
        protected string getErrorFileName(UniFormatContainer container)
        {
            string errorFileName = "[Не определено]";
            try
            {
                // Contents are decompressed first so that DocContent can be loaded as XML below.
                container.decompressAllDocs();
                IUniFormDocument describesUniDoc = container.getDocByType("описаниеОшибочногоПакета");
                if (describesUniDoc != null)
                {
                    XmlDocument docuniform = new XmlDocument();
                    docuniform.Load(new MemoryStream(describesUniDoc.DocContent));
                    XmlNodeList errDocNodes = docuniform.GetElementsByTagName("документ");
                    if (errDocNodes.Count > 0)
                    {
                        // If the attribute is missing, the indexer gives null and .Value throws;
                        // the catch below turns this into the placeholder result.
                        errorFileName = errDocNodes[0].Attributes["исходноеИмяФайла"].Value;
                        RennefenLogger.info("Считаем исходным именем файла первое упомянутое в описании ошибочного пакета: " + errorFileName);
                    }
                }
            } catch (Exception e)
            {
                RennefenLogger.warn("Ошибка при попытке более точного связывания с исходным файлом по приложенному описанию исходного пакета: " + e.Message);
            }
            return errorFileName;
        }

        /// <summary>
        /// Works on two XML trees: the received error message (xdoc) and the incoming document's
        /// own content (xdoc1). The description and error code become headers on docnode, the whole
        /// message is copied under a new Содержимое node, and xdoc1 is written back. Both selected
        /// elements must exist, because InnerText is read without a null check.
        /// </summary>
        protected override void parseMainDocument()
        {
            XmlDocument xdoc = XmlUtil.loadFromBytes(mainUniDocument.DocContent);
            string docXml = document.getDocContentXML();
            XmlDocument xdoc1 = new XmlDocument();
            xdoc1.LoadXml(docXml);
            XmlNode docnode = document.getDocumentXmlNode(xdoc1);
            RennefenLogger.info("Содержимое сообщения об ошибке:\r\n" + xdoc.OuterXml);
            //выделяем заголовки
            XmlNode e = xdoc.SelectSingleNode("/ошибка/описание");
            this.errorDescription = e.InnerText;
            document.addXmlDocHeader(docnode, "описание", e.InnerText, true);
            e = xdoc.SelectSingleNode("/ошибка/кодОшибки");
            document.addXmlDocHeader(docnode, "кодОшибки", e.InnerText, true);
            //копируем содержимое в контент
            XmlNode contentNode = XmlUtil.AppendNode(docnode, "Содержимое", "");
            // OuterXml of the root is used so the copy keeps the ошибка element itself, not only
            // its children.
            contentNode.InnerXml = xdoc.DocumentElement.OuterXml;
            document.updateDocContentXML(xdoc1);
        }

        protected override bool isMainDoc(UniFormDocument uniDoc)
        {
            return uniDoc.DocType == "сообщениеОбОшибке";
        }

        /// <summary>
        /// The error text is added to errorMsgForIncoming even when no original document was
        /// matched. The history entry is written only when there is an original, and it names the
        /// file taken from the attached package description.
        /// </summary>
        protected override void updateOriginalDocState()
        {
            errorMsgForIncoming += "Принято сообщение об ошибке (см. связанные): " + errorDescription + "\r\n";
            if (originalDocument == null) return;
            originalDocument.addDocHistoryItem("ERROR", "MAIL", "Отправленный документ '" + getErrorFileName(incomingContainer) + "' отвергнут получателем!");
        }

	    public override bool processIncoming(UniFormatContainer container) {
            return base.processIncoming(container);
        }

	    /// <summary>
	    /// Empty, so no signature flag checks are done for any document in an error message.
	    /// </summary>
	    protected override void checkSignFlags(UniFormDocument uniDoc, bool isMainDoc) {
        }
	}

	/// <summary>
	/// плагин, обрабатывающий полученные отказы от сверки
	/// </summary>
	[CourierDocPlugin]
	public class SverkaDenialExchangePlugin : SverkaExchangeIncomingDocPlugin {
		/// <summary>
		/// The denial parsed in processMainDoc; its Comment and headers are used in
		/// updateOriginalDocState.
		/// </summary>
		protected SverkaDenialXmlDocument denial;
		
		/// <summary>
		/// This plugin does not override isMainDoc, unlike the result, statement and invitation
		/// plugins.
		/// </summary>
		protected override void init() {
			base.init ();
			code = "Отказ";
			transactionType = "РезультатПриемаПриглашениеУС";
			transactionTypeCode = "04";
			mainDocType = "уведомлениеОбОтказе";
			mainDocTypeCode = "06";
		}
		
		protected override void processMainDoc(UniFormDocument uniDoc) {
		    base.processMainDoc(uniDoc);
			RennefenLogger.info("Обрабатываем отказ от сверки...");
			denial = new SverkaDenialXmlDocument();
			denial.parse(uniDoc.DocContent);
		}

		protected override void updateOriginalDocState() {
            // denial is set in processMainDoc, so this depends on the main document having been
            // processed first.
            originalDocument.addDocHistoryItem("WARN", "MAIL", "Получен отказ от сверки. " + this.denial.Comment);
            // Uses SverkaDocPlugin.getStatePriority, the same rule the result and statement
            // plugins pass.
            originalDocument.updateExtStateByPriority("REJECTED", SverkaDocPlugin.getStatePriority, true);

            //добавляем информацию в headers
            XmlNode docnode = document.getDocumentXmlNode();
            denial.addXmlHeaders(document, docnode);
            document.updateDocContentXML(docnode.OwnerDocument);
        }
	}

	/// <summary>
	/// плагин, обрабатывающий полученные протоколы обработки пакета с выписками
	/// </summary>
	[CourierDocPlugin]
	public class SverkaProcessResExchangeDocPlugin : SverkaExchangeIncomingDocPlugin {
		/// <summary>
		/// Set in processMainDoc; its errors list decides the outcome in updateOriginalDocState.
		/// </summary>
		private SverkaResultXmlDocument sverkaResult;
		
		protected override void init() {
			base.init ();
			code = "Результат";
			isConfirmationNeeded = true;
			transactionType = "РезультатСверкиИС";
			transactionTypeCode = "06";
			mainDocType = "результатСверки";
			mainDocTypeCode = "08";
        }

        protected override bool isMainDoc(UniFormDocument uniDoc) {
            return uniDoc.DocType == "результатСверки";
        }

        /// <summary>
        /// Parses the received result, writes its headers to the incoming document right away, and
        /// keeps the parsed object for updateOriginalDocState.
        /// </summary>
        protected override void processMainDoc(UniFormDocument uniDoc) {
		    base.processMainDoc(uniDoc);
			RennefenLogger.info("Обрабатываем полученную сверку...");
			sverkaResult = new SverkaResultXmlDocument();
			sverkaResult.parse(uniDoc.DocContent);

            XmlNode docnode = document.getDocumentXmlNode();
            sverkaResult.addXmlHeaders(document, docnode);
            document.updateDocContentXML(docnode.OwnerDocument);
		}

		protected override void updateOriginalDocState() {
            // An empty errors list means no discrepancies: an INFO history item and state EOD_OK.
            // Any entry, for example two errors, gives success false, a WARN item and EOD_UU.
            bool success = sverkaResult.errors.Count == 0;
            if (success)
            {
                originalDocument.addDocHistoryItem("INFO", "MAIL", "Получена сверка (нет расхождений)");
            }
            else
            {
                originalDocument.addDocHistoryItem("WARN", "MAIL", "Получена сверка (ЕСТЬ РАСХОЖДЕНИЯ)");
            }
		    originalDocument.updateExtStateByPriority(success ? "EOD_OK" : "EOD_UU", 
                SverkaDocPlugin.getStatePriority, true);
		}


	}

	/// <summary>
	/// плагин, обрабатывающий полученные протоколы обработки выписок
	/// </summary>
	[CourierDocPlugin]
	public class SverkaVypiskaExchangeDocPlugin : SverkaExchangeIncomingDocPlugin {
		private VypiskaXmlDocument vyp;
		
		protected override void init() {
			base.init ();
			code = "Выписка";
			transactionType = "РезультатОбработкиПриглашениеУС";
			transactionTypeCode = "05";
			mainDocType = "выписка";
			mainDocTypeCode = "09";
		}
		
		protected override bool isMainDoc(UniFormDocument uniDoc) {
        	return uniDoc.DocType == "выписка";
        }
		
		protected override void processMainDoc(UniFormDocument uniDoc) {
		    base.processMainDoc(uniDoc);

			RennefenLogger.info("Обрабатываем полученную выписку...");
			vyp = new VypiskaXmlDocument();
			vyp.parse(uniDoc.DocContent);

            XmlNode docnode = document.getDocumentXmlNode();
            vyp.addXmlHeaders(document, docnode);
            document.updateDocContentXML(docnode.OwnerDocument);
		}

		/// <summary>
		/// The parsed statement is not consulted here, so every received statement records receipt
		/// and requests VYPISKA_RCVD through the shared priority rule.
		/// </summary>
		protected override void updateOriginalDocState() {
            originalDocument.addDocHistoryItem("INFO", "MAIL", "Получена выписка");
			originalDocument.updateExtStateByPriority("VYPISKA_RCVD", 
                SverkaDocPlugin.getStatePriority, true);
		}
	}

	/// <summary>
	/// плагин, обрабатывающий приглашения к сверке от налоговой
	/// </summary>
	[CourierDocPlugin]
	public class InvitationExchangeDocPlugin : SverkaExchangeIncomingDocPlugin {

		/// <summary>
		/// Only code and the confirmation flag are set; the other codes keep the values left by
		/// base.init.
		/// </summary>
		protected override void init() {
			base.init ();
			code = "Приглашение";
			isConfirmationNeeded = true;
        }

        /// <summary>
        /// Every attachment other than a statement is kept. A statement is kept only when the
        /// ПриложитьВыписку header reads "true", the value processMainDoc writes when the container
        /// holds a statement.
        /// </summary>
        protected override bool isAttachmentNeeded(CourierAttachment attachment) {
         	if (attachment.attDocType != "выписка")
                return true;
            //предполагается, что в приглашении есть заголовок ПриложитьВыписку
            return document.getHeader("ПриложитьВыписку") == "true";
        }

        protected override bool isMainDoc(UniFormDocument uniDoc) {
            return uniDoc.DocType == "приглашение";
        }

        protected override void processMainDoc(UniFormDocument uniDoc) {
		    base.processMainDoc(uniDoc);
            
			RennefenLogger.info("Обрабатываем полученное приглашение...");
			var invitation = new InvitationXmlDocument();
			invitation.parse(uniDoc.DocContent);

            XmlNode docnode = document.getDocumentXmlNode();
            invitation.addXmlHeaders(document, docnode);
            // bool.ToString gives "True" or "False", so ToLower produces exactly the "true" that
            // isAttachmentNeeded compares against.
            document.addXmlDocHeader(docnode, "ПриложитьВыписку", (incomingContainer.getDocByType("выписка") != null).ToString().ToLower(), true);
            document.updateDocContentXML(docnode.OwnerDocument);
		}

        /// <summary>
        /// Runs for each unpacked document. Beyond the base handling, an attached statement is
        /// parsed and its headers are merged into the same document node as the invitation's.
        /// </summary>
        protected override void processIncomingUniDoc(UniFormDocument uniDoc, bool isMainDoc) {
            base.processIncomingUniDoc(uniDoc, isMainDoc);
            if (uniDoc.DocType == "выписка")
            {
                RennefenLogger.info("Обрабатываем приложенную выписку...");
                var vyp = new VypiskaXmlDocument();
                vyp.parse(uniDoc.DocContent);

                XmlNode docnode = document.getDocumentXmlNode();
                vyp.addXmlHeaders(document, docnode);
                document.updateDocContentXML(docnode.OwnerDocument);
            }
        }
    }

}
