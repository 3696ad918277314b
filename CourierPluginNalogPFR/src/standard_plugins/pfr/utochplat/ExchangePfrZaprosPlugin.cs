/*
 * Handles the exchange of payment-clarification requests (УточнениеПлатежей). init sets the
 * transport names for sending a request, and generateXmlDescription builds the outgoing
 * description. Incoming containers are processed one document at a time. When an ответ arrives,
 * processUniDoc sets isOtvet, and updateOriginalDocState then marks the original request accepted
 * or rejected. Attachments of the answer take their file names from the answer's attachment list
 * via getAttName, and generateConfirmationXml builds a receipt that echoes that list.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

using Courier.NET.engine;
using Courier.NET.DB;

using MelveLin.transport;
using MelveLin.util;
using MelveLin.engine;
using MelveLin.GUI;

using Courier.NET.standard_plugins.pfr;

namespace CourierPluginNalogPFR.standard_plugins.pfr.utochplat
{
	/// <summary>
	/// Summary description for ExchangePfrZaprosPlugin.
	/// </summary>	
	[CourierDocPlugin]
	public class ExchangePfrZaprosPlugin : PfrMsgExchangePlugin
    {
		/// <summary>
		/// Set only when an ответ document is processed. updateOriginalDocState changes the
		/// original request only when this is true, so a plain receipt leaves it untouched. Nothing
		/// in this class resets it.
		/// </summary>
		private bool isOtvet = false;


        protected override void init()
        {
            // base.init is not called. initPFRBaseExchangeParams supplies the common settings, and
            // the lines below overwrite the request-specific names.
            initPFRBaseExchangeParams();
			
			docType = "УточнениеПлатежей";
			transactionType = "запрос";
			mainDocType = "запрос";
            descDocType = "описаниеЗапроса";
			confTransactionType = "ответКвитанция";
			
            descFileName = "OpisZapros.xml";

            origDocStateAfterKvit = "DELIVERED";

            IsContrSignatureInConfNeeded = true;
        }

        /// <summary>
        /// The empty body means no retroconversion signatures are added to attachment documents in
        /// this exchange.
        /// </summary>
        protected override void addRetroconversionOrigSignatures(UniFormDocument attachmentDoc, CourierAttachment att)
        {
        }

        /// <summary>
        /// The empty body means no transport info is produced from the recipient certificates.
        /// </summary>
        protected override void generateTransportInfo(X509Certificate2Collection rcptCerts)
		{
		}

		/// <summary>
		/// Only containers with transaction type ответ need a confirmation. The comparison is exact
		/// and case-sensitive.
		/// </summary>
		protected override bool isConfirmNeeded(UniFormatContainer container)
		{
			return container.TransactionType.Equals("ответ");
		}
		
        /// <summary>
        /// The description records the send time as yyyy-MM-ddTHH:mm:ss in local time, the local
        /// organization code and the document's file name.
        /// </summary>
        protected override XmlDocument generateXmlDescription()
        {
            XmlDocument origDoc = new XmlDocument();
            origDoc.LoadXml(document.getDocContentXML());

            XmlDocument tmpDoc = new XmlDocument();

            XmlElement descRootNode = XmlUtil.AppendNode(tmpDoc, "описаниеЗапроса", null);

            XmlUtil.AppendNode(descRootNode, "датаВремяОтправки", DateTime.Now.ToString("s"));
            XmlUtil.AppendNode(descRootNode, "регистрационныйНомерОрганизации", engine.LocalOrganization.code);
            XmlUtil.AppendNode(descRootNode, "имяФайла", document.filename);

            return tmpDoc;
        }

		/// <summary>
		/// The isMainDoc argument is overwritten by isMainIncomingDocument before use. Answer
		/// attachments are named from the answer's list, and the answer itself is stored as
		/// ответ.xml. Any failure marks the document PROCESSING_ERROR and rethrows with the
		/// container name and only the inner message.
		/// </summary>
		protected override bool processUniDoc(UniFormatContainer container, bool isMainDoc, UniFormDocument uniDoc)
		{
            try
            {
                if (uniDoc.DocType == "ответПриложение")
                    uniDoc.OriginalDocFileName = getAttName(uniDoc);
                else if (uniDoc.DocType == "ответ")
                {
                    uniDoc.OriginalDocFileName = "ответ.xml";
                    isOtvet = true;
                }

    			isMainDoc = isMainIncomingDocument(uniDoc);
                processIncomingUniDoc(uniDoc, isMainDoc);

                if (isMainDoc)
                    mainDocContent = uniDoc.DocContent;
            }
            catch (Exception e)
            {
                document.state = "PROCESSING_ERROR";
                throw new Exception("Ошибка при приеме сообщения " + container.FileName + ": " + e.Message);
            }
            return isMainDoc;
        }

        /// <summary>
        /// Both the receipt confirmation and the answer count as main documents, so mainDocContent
        /// holds whichever of them was processed last.
        /// </summary>
        protected override bool isMainIncomingDocument(UniFormDocument uniDoc)
        {
            return uniDoc.DocType == "подтверждениеПолучения" || uniDoc.DocType == "ответ";
        }

        protected override void updateOriginalDocState()
        {
            // This requires both the original request and a received answer. The inherited
            // isMsgPositive chooses between ACCEPTED with an INFO history entry and REJECTED with
            // a WARN entry, each linked to this document's Id. update then saves the change.
            if ((originalDocument != null) && isOtvet)
            {
                if (isMsgPositive)
                {
                    originalDocument.addDocHistoryItem("INFO", "MAIL", 
                        "На данный запрос пришел ответ", document.Id);
                    originalDocument.updateDocExtState("ACCEPTED");
                }
                else
                {
                    originalDocument.addDocHistoryItem("WARN", "MAIL",
                        "На данный запрос пришел ОТРИЦАТЕЛЬНЫЙ ответ", document.Id);
                    originalDocument.updateDocExtState("REJECTED");
                }
                originalDocument.update();
            }
        }

        /// <summary>
        /// Returns Справка.xml whenever the lookup fails; the error is logged as a warning, not
        /// thrown. The answer is decrypted, decompressed if needed and parsed only on the first
        /// call, then cached in protocolXml for later attachments.
        /// </summary>
        protected string getAttName(UniFormDocument attDoc)
        {
            string s = "Справка.xml";
            try
            {
                //Нужно получить протокол отправки ответа и вычленить имя документа-вложения:
                //<списокПриложений><приложение><идентификаторДокумента>И-344-00-24-19-000115_FID000-00_57_000114-A</идентификаторДокумента>
                //					<имяФайла>Справка-об-ошибках.txt</имяФайла></приложение></списокПриложений>

                if (protocolXml == null)
                {
                    //Нужно извлечь протокол и вычленить имя для вложения-документа
					IUniFormDocument protNode = incomingContainer.getDocByType("ответ");
					if (protNode == null)
						throw new Exception("Не обнаружен документ-ответ!");
		
					protNode.decrypt(certsToDecrypt);
                    if (protNode.Compressed)
                        protNode.decompress();
					protocolXml = XmlUtil.loadFromBytes(protNode.DocContent);
                }
                //Ищем атрибут, где идентификаторДокумента ссылается на текущий documentGUID
                XmlNode nameNode = protocolXml.SelectSingleNode("/ответ/списокПриложений/приложение[идентификаторДокумента/text()='"+attDoc.DocGUID+"']/имяФайла");
                if (nameNode == null) 
                    throw new Exception("Не удалось найти описание приложения для документа с идентификатором=" + attDoc.DocGUID);
                s = nameNode.InnerText;
            }
            catch (Exception e)
            {
                RennefenLogger.warn("Ошибка извлечения имени вложения из ответа, имя будет сгенерировано: " + e.Message + "\r\n" + e.StackTrace);
            }
            return s;
        }

        /// <summary>
        /// Builds a подтверждениеПолучения with the current local time and a copy of the answer's
        /// списокПриложений. msgDescr defaults to the answer document's content, and a missing
        /// answer throws. A failure inside the try is only logged, and the confirmation is returned
        /// with whatever was filled in by then.
        /// </summary>
        protected override XmlDocument generateConfirmationXml(byte[] msgDescr)
        {
			IUniFormDocument respFileNode = incomingContainer.getDocByType("ответ");
			if (respFileNode == null)
				throw new Exception("Не удалось найти в исходном контейнере документ с типом ответ");
            if (msgDescr == null)
                msgDescr = respFileNode.DocContent;

            XmlDocument inputDoc = new XmlDocument();
            // This parse sits outside the try, so malformed input throws to the caller instead of
            // being logged.
            inputDoc.Load(new MemoryStream(msgDescr));

            XmlDocument confDoc = new XmlDocument();
            try
            {
                confDoc.LoadXml(
                           @"<подтверждениеПолучения>
	                            <датаВремяПолучения></датаВремяПолучения>                        	                
                            </подтверждениеПолучения>");

                confDoc.SelectSingleNode("/подтверждениеПолучения/датаВремяПолучения").InnerText = string.Format("{0:yyyy-MM-ddTHH:mm:ss}", DateTime.Now);

                confDoc.SelectSingleNode("/подтверждениеПолучения").AppendChild(confDoc.ImportNode(inputDoc.SelectSingleNode("/ответ/списокПриложений"), true));
            }
                catch(Exception e)
            {
                RennefenLogger.warn("Ошибка формирования xml-подтверждения: " + e.Message + "\r\n" + e.StackTrace);
            }

            return confDoc;
        }
	}
}
