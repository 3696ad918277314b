using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using MelveLin.GUI;
using MelveLin.transport;
using MelveLin.transport.pfredo;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.GUI;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.pfr.edo
{
	/// <summary>
	/// Плагин обмена документами с ПФР через портал ЕДО
	/// </summary>
	[CourierDocPlugin]
	public class PfrEDOExchangeDocPlugin : DefaultExchangeDocPlugin
	{		
		/// <summary>Разделитель в имени файла</summary>
        public const string FILENAME_SEPARATOR = "_";
		/// <summary>Коды входящих документов ЭДО (элемент Код описания документа)</summary>
		public const string DOCCODE_UPPO = "УППО";
		public const string DOCCODE_UORR = "УОРР";
		public const string DOCCODE_UOPP = "УОПП";
		public const string DOCCODE_UOND = "УОНД";
		public const string DOCCODE_UOD = "УОД";
		public const string DOCCODE_OPER_PDO = "ОПЕР-ПДО";
		public const string DOCCODE_ADIREG = "АДИ-РЕГ";
		public const string DOCCODE_ADI8 = "АДИ-8";
		/// <summary>
		/// Shared by every instance and filled once, on the first init call; getStatePriority
		/// depends on it having been filled.
		/// </summary>
		protected static Dictionary<string, int> statePriorities;
		protected PFREDODocument mainPFREDODocument;
		
        protected override void init()
		{
			docType = "СведПФР_ЭДО";
			if (statePriorities==null) {
				statePriorities = new Dictionary<string, int>();
				// Higher number means a later or more final state. The empty state ranks lowest,
				// REJECTED ties with ACCEPTED, and EOD_ERROR ties with ERROR.
				statePriorities.Add("",0);
				statePriorities.Add("CONFIRMED",1);
				statePriorities.Add("DELIVERED",2);
				statePriorities.Add("REJECTED",3);
				statePriorities.Add("ACCEPTED",3);
				statePriorities.Add("EOD_ERROR",4);
				statePriorities.Add("ERROR",4);
				statePriorities.Add("CANCELLED",5);
				statePriorities.Add("EOD_UU",6);
				statePriorities.Add("EOD_OK",7);
			}
		}		
		

        /// <summary>
        /// Подготовка к отправке: формирование транспортного контейнера, сохранение его в БД документа.
        /// </summary>
        /// <param name="rcptCerts">коллекция сертификатов получателя, которые нужны для зашифровки документа</param>
        public override bool prepareToSend(X509Certificate2Collection rcptCerts)
		{
			// Fails before any container is built, because the container has to be encrypted for
			// at least one recipient certificate.
			if (rcptCerts.Count==0) throw new Exception("Не найдено ни одного действующего сертификата шифрования для получателя!");
			PFREDOContainer cont = prepareEDOContainer();
			if (cont==null) return false;
			
			ICourierFilestore filestore = CourierEngine.Instance.getFileStore();
			byte[] contBytes = cont.createContainer(rcptCerts, null);
            // для больших контейнеров (более 10 Мбайт) показываем прогресс сохранения в БД
            bool bigOne = (contBytes.Length > 10 * 1024 * 1024);
            if (bigOne) GenericArmGUI.showProgressForm("Сохранение в БД транспортного контейнера", -1);
            filestore.writeFile(document.Id, document.filename + ".zip", contBytes);
            if (bigOne) GenericArmGUI.hideProgressForm();
			
			// Recorded only after the container has been written to the filestore.
			addCryptOperationToHistory(rcptCerts, "Документ подготовлен к отправке", "Сертификат получателя");
			return true;
		}

        /// <summary>
        /// Подготавливает транспортный контейнер с документом для отправки в ЕДО
        /// </summary>
        protected virtual PFREDOContainer prepareEDOContainer()
		{
			CourierAbonent org = CourierEngine.Instance.LocalOrganization;
			CourierAbonent orgPartner = document.getRecipient();
			
			PFREDOAbnStrahovatel orgS = new PFREDOAbnStrahovatel{RegNum=org.code, Name=org.Name, Inn=org.CardId, Kpp=org.getExtProperty("КПП")};
			// The recipient's Name is taken from the local organization, not from orgPartner.
			PFREDOAbnStrahovatel rcptS = new PFREDOAbnStrahovatel{RegNum=orgPartner.code, Name=org.Name};
			CourierAbonent server = org.getMailServer();
			PFREDOContainer cont = new PFREDOContainer(document.GUID, orgS, rcptS, null);
			cont.Docs = new List<PFREDODocument>();
			
			PFREDODocument mainDoc = new PFREDODocument(document.filename, document.version, document.getDocContent());

			// Only signatures with no AttId belong to the main document. Attachment signatures are
			// added by addAttachments.
			foreach (CourierSignature sign in document.getSignatures(false, false))
			{
				if (sign.AttId==null) mainDoc.appendXmlSignature(sign.File);
			}
			// The main document is added before the attachments. On receipt the first document in
			// the container is treated as the main one.
			cont.addDocument(mainDoc);
			addAttachments(cont);

			return cont;
		}
		
		/// <summary>
		/// Добавляет вложенные документы, их подписи в транспортный контейнер
		/// </summary>
		/// <param name="cont">контейнер, в который необходимо добавить вложения</param>
        protected virtual void addAttachments(PFREDOContainer cont)
		{
			List<CourierAttachment> atts = document.getAttachments();
			foreach (CourierAttachment att in atts)
			{
				PFREDODocument attDoc = new PFREDODocument(att.FileName, document.version, att.getFile());

				cont.addDocument(attDoc);
				
				// Counting starts at 1, so the signature files are named file.sgn1, file.sgn2 and
				// so on. The number also advances for signatures that are skipped.
				int signNo=0;
				foreach (CourierSignature sign in att.getSignatures())
				{
					string signFileName=att.FileName+".sgn"+(++signNo);
					if(sign.AttId==att.Id) attDoc.appendSignature(signFileName, sign.File);
				}
			}
		}

		/// <summary>
		/// Генерирует имя файла из указанного документа
		/// </summary>
		/// <param name="doc">документ, для которого необходимо сгенерировать имя итогового файла</param>        
        public override string generateAttachmentName(CourierDocument doc)
		{
            // The GUID is deliberately written twice, and underscores inside the type are turned
            // into dashes, so the separators stay unambiguous. Example: EDPFR_A_B_TYPE_G_G.zip.
            string fileName = "EDPFR_" +
				doc.getSender().code + FILENAME_SEPARATOR + doc.getRecipient().code + FILENAME_SEPARATOR + 
				getPFREDODocType() + FILENAME_SEPARATOR + doc.GUID + FILENAME_SEPARATOR + doc.GUID  + 
				".zip";
            return fileName;
		}

        /// <summary>
        /// Возвращает тип документа ЕДО для имени файла (подчеркивания заменены на дефисы)
        /// </summary>
        /// <returns></returns>
        private string getPFREDODocType()
        {
            // The result depends on this plugin's own document version, not on the doc parameter.
            return PFREDODocTypeReference.fixUnderscoresToDashes(PFREDODocTypeReference.getLatinName(document.version));
        }

        /// <summary>
        /// Подготавливает документ из файла, загруженного с почтового сервера (каталог incoming), в применении к текущему документу.
        /// </summary>
        /// <param name="content">двоичное содержимое загруженного файла</param>
        public override bool processIncoming(byte[] content)
		{
			PFREDOContainer incomingCont = new PFREDOContainer(document.filename, content, false);
			return processIncoming(incomingCont);
		}		
		
        /// <summary>
        /// Метод, реализующий обработку входящего транспортного контейнера портала ЕДО с отправителем ПФР: извлечение вложений, проверка подписей, формирование квитанций/извещений.
        /// </summary>        
        public virtual bool processIncoming(PFREDOContainer container)
		{
			errorMsgForIncoming = "";
			try
			{ 
				// Evaluated before the lookup, because subclasses decide whether a missing
				// original counts as an error.
				bool isOrigDocNeeded = this.isOrigDocNeeded(container);
                RennefenLogger.info("Пытаемся найти исходный по ид-ру " + container.ExchangeId);                    
                // A zero result from the first lookup is treated as not found, and the looser
                // lookup is tried next.
                originalDocId = getRelatedDocIdByGUID(document.Id, container.ExchangeId, true, true);
                if (originalDocId.GetValueOrDefault()==0) 
                {
                    originalDocId=null;
                }
                if (originalDocId==null)
                {
                    originalDocId = getRelatedDocIdByGUID(document.Id, container.ExchangeId, false, false);
                }

                if (originalDocId.HasValue)
                {
                    RennefenLogger.info("OriginalDocId=" + originalDocId);
                    originalDocument = new CourierDocument(engine.getDBConnection(), engine);
                    originalDocument.getById(originalDocId.Value);
                }
                if (isOrigDocNeeded && originalDocId==null) {
					// In group mode the document is skipped instead of failing, so that another
					// user with access can process it.
					if (engine.isUserGroupModeAllowed()) {
                        //пропустили документ, на который не нашли исходного - скорее всего, по причине недостатка прав
						RennefenLogger.infoDevMode("Пропустили документ, на который не нашли исходного - скорее всего, по причине недостатка прав...");
                        errorMsgForIncoming = "Не удалось обработать (документ принадлежит другой группе доступа)";
                        return false;
                    }
                    // If the user declines, processing aborts. If the user accepts, it continues
                    // with no original document, and the incoming document becomes its own chain
                    // root.
                    if (!CourierGUI.Instance.showWarningDlg("Не удалось установить цепочку документооборота для входящего сообщения " + container.ContainerFileName +
                                                            "\r\nОбычно это бывает, если исходный документ был отправлен из другого АРМа, либо ПО переустанавливалось (исходные документы отсутствуют)." +
                                                            "\r\nВы можете игнорировать эту ошибку и продолжить обработку сообщения - но в случае, если оно содержит ответные ЭЦП приемного комплекса, то их проверка даст ошибку."))
                    {
                        throw new Exception("Не удалось установить цепочку документооборота для входящего сообщения по идентификатору ДО " + container.ExchangeId + " для контейнера " + container.ContainerFileName);
                    }
				}
				if (originalDocument!=null) {
					document.relatedDocId = originalDocument.Id;
					document.relatedOriginalDocId = originalDocument.relatedOriginalDocId;
					document.setDocGroup(originalDocument.groupId);
					RennefenLogger.info("Автоматически установили связанному документу группу GRP_ID=" + originalDocument.groupId);
				} else {
					//первичный документ на входе
					document.relatedDocId = document.Id;
					document.relatedOriginalDocId = document.Id;
					try
					{
						// A failure here is read as missing rights, so the document is left for
						// other users.
						selectGroupForPrimaryDocument(false, true);
                    } catch (Exception)
					{
						RennefenLogger.infoDevMode("Не нашли подходящей группы... Видимо, нет прав! Оставляем для обработки другим");
                        errorMsgForIncoming = "Не удалось обработать (документ принадлежит другой группе доступа)";
                        return false;
                    }
					RennefenLogger.info("Автоматически установили первичному входящему документу группу GRP_ID=" + document.groupId);
				}
				remoteAbn = CourierAbonent.get<CourierAbonent>("ABN_ID=@param1",document.senderAbnId);
				
				document.isServiceMessage = this.isServiceMessage(container);
				// Existing attachments and signatures are cleared first, so that reprocessing the
				// same document does not duplicate them.
				document.deleteAllAttachments();
				document.deleteAllSignatures();
				decryptAndUnzip(container);
				// Only the first document in container.Docs is treated as the main document. The
				// flag is cleared after the first pass of the loop.
				bool mainDocFound=true;
				foreach (PFREDODocument uniDoc in container.Docs)
				{
					bool isMainDoc=false;
					try
					{
						isMainDoc=mainDocFound;
						processIncomingUniDoc(uniDoc, isMainDoc);
						if (isMainDoc) {
                            mainPFREDODocument = uniDoc;
							mainDocContent = uniDoc.DocContent;
						}
						isMainDoc=false;
					} catch (Exception ex)
					{
						// Any error in a single document aborts the whole container. The outer
						// catch then sets PROCESSING_ERROR in the database.
						document.state = "PROCESSING_ERROR";
						engine.getGUI().showErrorMessage("Ошибка при приеме сообщения", ex);
						throw new Exception("Ошибка при приеме сообщения " + container.ContainerFileName + ": " + ex.Message, ex);
					}
					mainDocFound=false;
				}
				
				document.state = "PROCESSED";
                
				// A failure to build the confirmation only adds a warning. The document stays
				// PROCESSED, not ANSWERED.
				if (isConfirmNeeded(container)) {
					try
		            {
						createConfirmation(container);
						document.state = "ANSWERED";
					} catch (Exception ex)
		            {
		            	// считаем это не ошибкой, а предупреждением
		            	document.addDocHistoryItem("WARN", "MAIL", "Не удалось сформировать квитанцию: " + ex.Message);
						errorMsgForIncoming = errorMsgForIncoming + "Не удалось сформировать квитанцию/извещение: " + ex.Message + "\r\n";
		            	RennefenLogger.error("Ошибка формирования квитанции/извещения", ex);
		            }
				}

                document.description = generateDescriptionForIncoming(container);

                addExchangeIdAttribute(container);
                document.update();
                document.updateDocState(document.state, "UNREAD");
				document.addDocHistoryItem("INFO", "MAIL", "Сообщение принято");
				
				// Skipped when the original is the document itself, which prevents a chain from
				// updating its own state.
				if (originalDocument!=null && originalDocId!=document.Id)
				{
					updateOriginalDocState();
				}
				return true;
			} catch (Exception ex) {
				document.updateDocState("PROCESSING_ERROR");
				document.addDocHistoryItem("ERROR", "MAIL", ex.Message);
				errorMsgForIncoming = errorMsgForIncoming + ex.Message + "\r\n";
				RennefenLogger.error("Ошибка обработки сообщения", ex);
				return false;
			}
		}
		
        /// <summary>
        /// извлечение вложений транспортного контейнера: расшифровка, распаковка, извлечение подписей
        /// </summary>
        /// <param name="container">транспортный контейнер</param>
        protected virtual void decryptAndUnzip(PFREDOContainer container)
		{
			if (container.IsEncrypted)
			{
				List<CourierCert> certs = engine.User.getCertificatesForCrypting();
				if (certs.Count == 0)
				{
					if (GenericArmGUI.getInstance().showWarningDlg("У текущего пользователя нет ни одного сертификата, отмеченного флагом шифрования (используется для расшифровки " +
					                                                          "входящих и технической подписи ответных извещений).\r\nРекомендуем установить этот флажок в настройках. Попытаться использовать " +
					                                                          "при обработке текущего документа для (де)шифрования сертификаты подписи (обычно работает, если сертификат один)?"))
					{
						certs = engine.User.getAbonent().getCertificatesForSigning();
					}
					if (certs.Count==0) throw new Exception("Не обнаружено ни одного валидного сертификата шифрования у текущего пользователя!");
				}
				
				// Certificates that were resolved once are reused from certsToDecrypt, so the
				// store lookup runs only once.
				if (certsToDecrypt==null)
				{
					X509Certificate2Collection certsCol = new X509Certificate2Collection();
					foreach (CourierCert cert in certs)
					{
						//интересуют только сертификаты с привязкой к ключевому носителю
						X509Certificate2 x509 = CryptUtils.getCertFromStore(cert.Thumbprint, StoreName.My, StoreLocation.CurrentUser);
						if (x509==null)
						{
							RennefenLogger.infoDevMode("Не удалось найти сертификат \"" + cert.OwnerFIO + " (" + cert.Thumbprint + ")\" в хранилище сертификатов \"Личные\" текущего пользователя, пропускаем.");
							continue;
						}
						// A certificate without a private key cannot decrypt, so it is skipped.
						if (!CryptUtils.hasPrivateKey(x509)) { continue; }
						certsCol.Add(x509);
					}
					if (certsCol.Count==0) throw new Exception("Не обнаружено ни одного валидного сертификата шифрования в хранилище \"Личные\" с привязкой к ключевому носителю!");
					certsToDecrypt = certsCol;
				}
				RennefenLogger.info("Дешифруем, если зашифрованы...");
				container.decryptAll(certsToDecrypt);
			}
			
			// The order matters: decrypt first, then decompress, then extract the signatures from
			// the decompressed content.
			RennefenLogger.info("Разархивируем...");
			container.decompressAll();
			RennefenLogger.info("Извлекаем ЭЦП...");
			container.extractAllAttachedSignatures();
		}
		
		/// <summary>
		/// Обработка входящего подчиненного контейнера
		/// </summary>
		/// <param name="uniDoc">Документ</param>
		/// <param name="isMainDoc">Является ли данный документ основным в контейнере?</param>
        protected virtual void processIncomingUniDoc(PFREDODocument uniDoc, bool isMainDoc)
		{
			int? newAttId=null;
			int? oldAttId=null;
			if (isMainDoc)
			{
				processMainDoc(uniDoc);
			} else {
				//пытаемся добавить вложение по имени в базу
					if (uniDoc.DocContent!=null) newAttId=deployAttachment(uniDoc);
			}
			int sumFlags = 0;
			// Embedded XML signatures are looked for only when no detached signatures arrived with
			// the file.
			if (uniDoc.SignList.Count==0 && uniDoc.FileName.ToLower().EndsWith(".xml")) {
				//ЭЦП может быть помещена в теле XML-документа - следует ее извлечь и внести в объект подписи uniDoc
				addXmlSignatureData(uniDoc);
			}
			foreach (IDigitalSignInfo signInfo in uniDoc.SignList)
			{
				try {
					CourierSignature cs = checkSignature(uniDoc, signInfo);
					deploySignature(cs, newAttId, oldAttId);
					// The signing rights of all signatures are OR-combined into the document's
					// flags.
					sumFlags |= cs.Flags;
				} catch (Exception ex)
				{
					throw new Exception("Ошибка проверки ЭП под файлом " + uniDoc.FileName + ": " + signInfo.FileName + " (роль " + signInfo.Role + "): " + ex.Message, ex);
				}
			}
			uniDoc.SignRightFlags = sumFlags;
			
			checkSignFlags(uniDoc, isMainDoc);
		}
		
		/// <summary>
		/// извлечение подписи из тела XML-документа
		/// </summary>
		/// <param name="uniDoc">transit object document with signatures</param>
        protected virtual void addXmlSignatureData(PFREDODocument uniDoc)
		{
			XmlDocument doc = new XmlDocument();
			// Setting XmlResolver to null stops the document from loading external resources.
			doc.XmlResolver = null;
			doc.PreserveWhitespace=false;
			doc.Load(new MemoryStream(uniDoc.DocContent));
			XmlNodeList xnl = doc.GetElementsByTagName("Signature", "http://www.w3.org/2000/09/xmldsig#");
            // Only the first ds:Signature element is used. When there are none, the document gets
            // no signature.
            if (xnl != null && xnl.Count == 0) return;
            XmlNode xn = xnl[0];
			uniDoc.appendXmlSignature(System.Text.Encoding.UTF8.GetBytes(xn.OuterXml));
		}

        /// <summary>
        /// Определение результирующей подписи по её типу
        /// </summary>
        /// <param name="uniDoc">transit object document with signatures</param>
        /// <param name="signInfo">signature info</param>
        private CourierSignature checkSignature(PFREDODocument uniDoc, IDigitalSignInfo signInfo)
		{
			//определение типа подписи по расширению файла документа
			if (uniDoc.FileName.ToLower().EndsWith(".xml")) {
				return checkXmlSignature(uniDoc, signInfo);
			} else {
				return checkDetachedSignature(uniDoc, signInfo);
			}
		}
		
		/// <summary>
		/// checks the detached PKCS#7 signature of the document
		/// </summary>
		/// <param name="uniDoc">document to be checked</param>
		/// <param name="signInfo">detached signature</param>
        protected virtual CourierSignature checkDetachedSignature(PFREDODocument uniDoc, IDigitalSignInfo signInfo)
		{
			byte[] origDocContent=uniDoc.DocContent;
			if (origDocContent==null) throw new Exception("Не удалось обнаружить содержимое документа " + uniDoc.FileName + " для его сверки с ЭП!");
			
			// The true argument makes this a detached-signature check against the document
			// content. CheckSignature(true) verifies only the signature, not the certificate
			// chain.
			SignedCms signer = new SignedCms(new ContentInfo(origDocContent), true);
			signer.Decode(signInfo.SignData);
			signer.CheckSignature(true);
			// Only the first signer is used.
			X509Certificate2 cert = signer.SignerInfos[0].Certificate;
			return createCourierSignature(uniDoc, signInfo, cert);
		}

		/// <summary>
		/// На основе открепленной подписи и сертификата создает окончательную подпись для вложения курьера
		/// </summary>
		/// <param name="uniDoc">uniDoc, к которому относится подпись</param>
		/// <param name="signInfo">подпись в бинарном формате (обычный PKCS#7 DER)</param>
		/// <param name="cert">сертификат подписанта</param>
		protected virtual CourierSignature createCourierSignature(PFREDODocument uniDoc, IDigitalSignInfo signInfo, X509Certificate2 cert)
		{
			//определение необходимой подписи в базе страхователя
			CourierAbonent sender = document.sender;
			
			string signFIO = cert.Subject;
			string certThumbprint = cert.Thumbprint.ToUpper();
			CourierCert courierCert = sender.getCertificateByThumbprint(certThumbprint);
			CourierSignature cs = new CourierSignature(engine.getDBConnection());
			// An unregistered certificate is not rejected. It is accepted with Flags 0, which
			// means no signing rights.
			if (courierCert == null && isHandlingUnknownCertificatesAllowed) 
			{
				courierCert = handleUnknownCertificate(cert, document.sender);
			}
			if (courierCert==null)
			{			
				document.addDocHistoryItem("WARN", "MAIL", "Сертификат ЭП " + certThumbprint + " под файлом " + uniDoc.FileName + " не зарегистрирован за контрагентом " + sender.Name + " <" + sender.email + "> [" + sender.subjectIdentifier + "]!");
				//теоретически, может случиться, что сертификат не был найден по причине своей просроченности - в таком случае еще раз сверяем валидность
				if (!engine.checkCertificate(cert, true)) document.addDocHistoryItem("WARN", "MAIL", "Сертификат ЭП " + certThumbprint + " под файлом " + uniDoc.FileName + " просрочен, данный факт игнорирован пользователем!");
				cs.Flags = 0;
				cs.FIO = CryptUtils.getCommonName(cert);
			}
			else
			{
                // A revoked certificate aborts processing, whereas an expired one only produces a
                // warning.
                if (courierCert.IsRevoked) throw new Exception("Сертификат " + certThumbprint + " более не числится за организацией (отозван)");
				if (!engine.checkCertificate(courierCert, true)) document.addDocHistoryItem("WARN", "MAIL", "Сертификат ЭП " + certThumbprint + " под файлом " + uniDoc.FileName + " просрочен, данный факт игнорирован пользователем!");
					
				//добавляем полномочия от сертификата
				uniDoc.SignRightFlags |= courierCert.SignRights;
				
				cs.Flags = courierCert.SignRights;
				cs.FIO = courierCert.OwnerFIO;
			}
			cs.CertThumbprint = certThumbprint;
			cs.File = signInfo.SignData;
			return cs;
		}
		
		/// <summary>
		/// checks the XML signature enveloped in the document
		/// </summary>
		/// <param name="uniDoc">document to look for signatures</param>
		/// <param name="signInfo">signature info</param>
        protected virtual CourierSignature checkXmlSignature(PFREDODocument uniDoc, IDigitalSignInfo signInfo)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			// Whitespace is preserved so that the canonicalized content matches what was signed.
			doc.PreserveWhitespace=true;
			doc.Load(new MemoryStream(uniDoc.DocContent));
			XmlDocument xSign = new XmlDocument();
			xSign.XmlResolver = null;
			xSign.PreserveWhitespace=false;
			xSign.Load(new MemoryStream(signInfo.SignData));

            // The document itself is verified, not xSign. A signature that covers only part of the
            // document is accepted, with a warning.
            SignedXmlCryptUtil.XmlSignatureData signData = SignedXmlCryptUtil.checkSignature(doc, null);
            if (!signData.IsCorrect) {
                throw new Exception("Ошибка проверки ЭЦП под документом " + uniDoc.FileName + ": " + signData.errMsg);
            }
            if (signData.XmlSignedNode != doc.DocumentElement) CourierGUI.Instance.showWarningMessage("Имеющаяся под XML-докуменом подпись относится не к корневому ноду (т.е., подписывает не весь документ).\r\nЭто означает, что не весь документ является юридически значимым.");

            X509Certificate2 cert = signData.cert;
			return createCourierSignature(uniDoc, signInfo, cert);
		}

        /// <summary>
        /// Прикрепляет файл вложения из встроенного документа У ВХОДЯЩЕГО и возвращает ИД записи на успех
        /// </summary>
        /// <param name="attDoc">Документ, в рамках которого зашито встроенное вложение</param>
        protected virtual int? deployAttachment(PFREDODocument attDoc)
		{
			string attFileName = attDoc.FileName;
			attFileName = fixLongAttName(attFileName);
			if (attDoc.DocContent==null) 
			{
				return null;
			}
			int attId;
			try {
				attId = document.attachFile(attFileName, attDoc.DocContent, attDoc.DocCode, TextUtils.getGUIDNoDashes(), isDocShownAsAttachment(attDoc));
            } catch (Exception ex) 
            {
                // Only a duplicate-name error is retried, once, with a name suffix made from 4
                // GUID characters, for example a.xml becoming a-1f2e.xml. Any other error is
                // rethrown.
                if (ex.Message.Contains("Вы не можете повторно добавить вложение"))
                {
                    GenericArmGUI.getInstance().showWarningMessage("Произошла ошибка при добавлении вложения из входящего сообщения:\r\n" + ex.Message + 
				                                                   "\r\nОбычно это связано с дубликатами вложений, что является ошибкой ОТПРАВЛЯЮЩЕЙ СТОРОНЫ." + 
				                                                   "\r\nПроблемному документу будет сгенерировано новое уникальное имя.");
                    string guid = TextUtils.getGUIDNoDashes();
					string newAttFileName = Path.GetFileNameWithoutExtension(attFileName) + "-" + guid.Substring(0,4) + Path.GetExtension(attFileName);
					attId = document.attachFile(newAttFileName, attDoc.DocContent, attDoc.DocCode, TextUtils.getGUIDNoDashes(), isDocShownAsAttachment(attDoc));
                }
				else throw new Exception("Ошибка добавления вложения " + attFileName, ex);
            }
			return attId;
		}

        /// <summary>
        /// Показывается ли документ как вложение?
        /// </summary>
        /// <param name="attDoc"></param>
        private bool isDocShownAsAttachment(PFREDODocument attDoc)
        {
            return true;
        }
		
        /// <summary>
        /// Проверяем перечень полномочий ЭП для документа (выводятся в журнал)
        /// </summary>
        /// <param name="uniDoc"></param>
        /// <param name="isMainDoc"></param>
        protected virtual void checkSignFlags(PFREDODocument uniDoc, bool isMainDoc)
		{			
			RennefenLogger.infoDevMode(String.Format("Полномочия подписи под {0}: {1}", uniDoc.FileName, uniDoc.SignRightFlags));
        }
        
		protected virtual void processMainDoc(PFREDODocument uniDoc)
		{
			if (!string.IsNullOrEmpty(uniDoc.FileName))
			{
                // обновление имени файла в описании документа
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(document.getDocContentXML());				
				XmlNode node = doc.SelectSingleNode("/Сообщение/Инфо");
				// Throws if the description has no /Сообщение/Инфо node or no ИмяФайла attribute.
				node.Attributes["ИмяФайла"].Value = uniDoc.FileName;
				document.updateDocContentXML(doc);
			}

			deployMainDocument(uniDoc);
		}
		
		protected virtual void deployMainDocument(PFREDODocument uniDoc)
		{
			// The file is written under the incoming file's name before document.filename is
			// updated to match it.
			engine.Filestore.writeFile(document.Id, uniDoc.FileName, uniDoc.DocContent);
			if (document.filename!=uniDoc.FileName)
			{
				document.filename=uniDoc.FileName;
				document.update();
			}
		}
		
        /// <summary>
        /// Добавляет или заменяет ид-р документооборота и дату-время поступления
        /// </summary>
        /// <param name="container">транспортный контейнер с ид-ом обмена</param>
        public virtual void addExchangeIdAttribute(PFREDOContainer container)
		{
			XmlNode docNode = document.getDocumentXmlNode();
			XmlUtil.setAttrValue(docNode, "идентификаторДокументооборота", container.ExchangeId);
			// The same values are written into the header and into the document XML node, in the
			// same date format.
			document.addXmlDocHeader(docNode, "датаВремяПоступления", container.ContainerDate.ToString("dd.MM.yyyy HH:mm:ss"), true);
			updateDocumentXMLContent(mainDocContent, (docNode)=>{
				XmlUtil.setAttrValue(docNode, "идентификаторДокументооборота", container.ExchangeId);
				XmlUtil.setAttrValue(docNode, "датаВремяПоступления", container.ContainerDate.ToString("dd.MM.yyyy HH:mm:ss"));
			} );
		}
		
        /// <summary>
        /// Применяет изменения к XML-описанию документа и сохраняет его
        /// </summary>
        /// <param name="mainDocContent"></param>
        /// <param name="extraFunc"></param>
        protected override void updateDocumentXMLContent(byte[] mainDocContent, Action<XmlNode> extraFunc)
		{
			XmlNode docNode = document.getDocumentXmlNode();
			XmlDocument content = docNode.OwnerDocument;
			extraFunc(docNode);
			document.updateDocContentXML(content);
		}
		
        /// <summary>
        /// Необходим ли поиск исходного документа?
        /// </summary>
        /// <param name="container"></param>
        /// <returns></returns>
        protected virtual bool isOrigDocNeeded(PFREDOContainer container)
		{
			return true;
		}
		
		protected override CourierCert handleUnknownCertificate(X509Certificate2 cert, CourierAbonent sender) {
			//сертификаты контрагентов, не являющихся ПФР, не обрабатываем
			if (sender.type != "ПФР") return null;
			return base.handleUnknownCertificate(cert, sender);
		}
		
        /// <summary>
        /// Является ли данное сообщение сервисным, требующим специальной обработки?
        /// </summary>
        /// <param name="container"></param>
        /// <returns></returns>
        protected virtual bool isServiceMessage(PFREDOContainer container)
		{
			return false;
		}

        /// <summary>
        /// Нужно ли формировать квитанции для текущего документа? (переопределяется в дочерних классах)
        /// </summary>
        /// <param name="container"></param>
        /// <returns></returns>
        protected virtual bool isConfirmNeeded(PFREDOContainer container)
		{
			return false;
		}

        /// <summary>
        /// Генерирует описание документа для списка входящих по умолчанию (переопределяется в дочерних классах)
        /// </summary>
        /// <param name="container">контейнер, относительно которого идет генерация</param>
        protected virtual string generateDescriptionForIncoming(PFREDOContainer container)
		{
			// Throws if the container holds no documents.
			return container.Docs[0].DocCode;
		}

        /// <summary>
        /// Формирование технического документа - квитанции/извещения о получении в ответ на входящий транспортный контейнер
        /// </summary>
        /// <param name="container"></param>
        protected virtual void createConfirmation(PFREDOContainer container)
		{
		}
		
        protected override void updateOriginalDocState()
		{
		}
		
		/// <summary>
		/// Возвращает приоритет состояния
		/// </summary>
		/// <param name="state">код состояния</param>
		/// <returns>приоритет состояния или -1, если состояние неизвестно</returns>
		public static int getStatePriority(string state)
		{
			// Unknown states, including ones never registered, return -1. statePriorities must
			// already be filled by init.
			if (!statePriorities.ContainsKey(state)) return -1; else return statePriorities[state];
		}
		
	}
}
