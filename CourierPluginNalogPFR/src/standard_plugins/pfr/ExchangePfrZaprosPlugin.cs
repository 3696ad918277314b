/*
 * Exchange plugin for payment clarification requests to PFR and their answers, which fills the
 * base class's parameters and overrides its hooks. An outgoing request gets a generated
 * описаниеЗапроса description. In an incoming container, documents of type ответ and
 * подтверждениеПолучения count as main. Attachments are named from the attachment list in the
 * ответ document, and receiving an ответ marks the original request ACCEPTED. Containers whose
 * transaction type is ответ are confirmed with a подтверждениеПолучения that copies that list.
 */
using System;
using Courier.NET.DB;
using MelveLin.transport;
using Courier.NET.engine;
using System.Xml;
using MelveLin.util;
using MelveLin;
using System.IO;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Security.Cryptography.X509Certificates;
using Courier.NET.standard_plugins.pfr;

namespace CourierPluginNalogPFR.standard_plugins.pfr {
	[CourierDocPlugin]
	public class ExchangePfrZaprosPlugin : PfrMsgExchangePlugin
    {
        /// <summary>
        /// Set by processUniDoc when an ответ document arrives and read by updateOriginalDocState;
        /// no code in this class clears it.
        /// </summary>
        bool isOtvet = false;
		#region IExchangeDocPlugin Members

		protected override void init() {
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

        /**
         * Обратная конвертация выполняется пустым методом 
         */
        protected override void addRetroconversionOrigSignatures(UniFormDocument attachmentDoc, CourierAttachment att) {
        }
        
        /**
         * Отсутствует вложенный документ, где расположен тег транспортной информации
         */
        protected override void generateTransportInfo(X509Certificate2Collection rcptCerts) {
        }
		
		protected override bool isConfirmNeeded(UniFormatContainer container) {
            // Only an ответ container needs a confirmation, and the comparison is case-sensitive.
            return container.TransactionType.Equals("ответ");
		}

        /**
         * Формирует описание для исходящего сообщения (запрос)
         * @return XML с описанием
         */
        protected override XmlDocument generateXmlDescription() {
            XmlDocument docXml = new XmlDocument();
            docXml.LoadXml(document.getDocContentXML());
            XmlDocument parent = new XmlDocument();
            // The description holds the current local time in sortable yyyy-MM-ddTHH:mm:ss form,
            // the local organisation code and the document file name.
            XmlElement descNode = XmlUtil.AppendNode(parent, "описаниеЗапроса", null);
            XmlUtil.AppendNode(descNode, "датаВремяОтправки", DateTime.Now.ToString("s"));
            XmlUtil.AppendNode(descNode, "регистрационныйНомерОрганизации", engine.LocalOrganization.code);
            XmlUtil.AppendNode(descNode, "имяФайла", document.filename);
            return parent;
        }

        /**
         * Обработать документ из основного контейнера
         * */
        protected override bool processUniDoc(UniFormatContainer container, bool isMainDoc, UniFormDocument uniDoc) {
			try {
				//Задача 5253 [Курьер. М] ПФР. Интеграция запроса на расчет "под ключ" +
				if(uniDoc.DocType == "ответПриложение") {
					// Attachment names are looked up in the ответ document's attachment list,
					// while the answer itself is always saved as ответ.xml.
					uniDoc.OriginalDocFileName = getAttName(uniDoc);
				} else if(uniDoc.DocType == "ответ") {
					uniDoc.OriginalDocFileName = "ответ.xml";
                    isOtvet = true;
				}
				//Конец задачи 5253
                //Стандартная обработка
				isMainDoc = isMainIncomingDocument(uniDoc);
				processIncomingUniDoc(uniDoc, isMainDoc);
				if (isMainDoc) // задача 5380
					mainDocContent = uniDoc.DocContent;
			} catch (Exception e) {
				// Any failure marks the document PROCESSING_ERROR and is rethrown with the
				// container file name added.
				document.state = "PROCESSING_ERROR";
				throw new Exception("Ошибка при приеме сообщения " + container.FileName + ": " + e.Message);
			}
            return isMainDoc;
        }
        
        /**
         * Определить, является ли документ документом с типом "подтверждениеПолучения"
         * В случае с Запросом Расчета возможен еще один документ с типом "ответ"
         * */
		protected override bool isMainIncomingDocument(UniFormDocument uniDoc) {
		    return uniDoc.DocType == "подтверждениеПолучения" || uniDoc.DocType == "ответ";
		}
        
        /**
         * Обновить состояние первого документа
         */
        protected override void updateOriginalDocState() {
			// Runs only when the original request is known and an ответ was processed. The history
			// entry links this incoming document by its Id.
			if (originalDocument != null && isOtvet ) {
                originalDocument.addDocHistoryItem("INFO", "MAIL", "На данный запрос пришел ответ", document.Id);
                originalDocument.updateDocExtState("ACCEPTED");
	            originalDocument.update();
			}
       }
        
        //Задача 5253 [Курьер. М] ПФР. Интеграция запроса на расчет "под ключ" +    
        
		protected string getAttName(UniFormDocument attDoc) {
			string attDocName = "Справка.xml";
			try{
				// The ответ document is decrypted, decompressed if needed and parsed only once;
				// later attachments reuse the cached protocolXml.
				if (protocolXml == null) {
                    IUniFormDocument uniDoc = incomingContainer.getDocByType("ответ");
                    if (uniDoc == null)
                        throw new Exception("Не обнаружен документ-ответ!");
                    uniDoc.decrypt(certsToDecrypt);
                    if (uniDoc.Compressed)
                        uniDoc.decompress();
                    protocolXml = XmlUtil.loadFromBytes(uniDoc.DocContent);
                }
				//получение описания вложения
                XmlNode attDescrNode = protocolXml.SelectSingleNode("/ответ/списокПриложений/приложение[идентификаторДокумента/text()='" + attDoc.DocGUID + "']/имяФайла");
				if (attDescrNode == null)
					throw new Exception("Не удалось найти описание приложения для документа с идентификатором=" + attDoc.DocGUID);
				attDocName = attDescrNode.InnerText;
			}
			catch(Exception e){
				// Any failure, including a missing ответ document or list entry, is logged, and
				// the default Справка.xml is returned.
				RennefenLogger.warn("Ошибка извлечения имени вложения из ответа, имя будет сгенерировано: " + e.Message + "\r\n"+ e.StackTrace);
			}
			return attDocName;
		}
		
        protected override XmlDocument generateConfirmationXml(byte[] msgDescr) {
            IUniFormDocument uniDoc = incomingContainer.getDocByType("ответ");
            if (uniDoc == null)
                throw new Exception("Не удалось найти в исходном контейнере документ с типом ответ");

            // When no description is passed, the ответ document's own content is parsed. Load sits
            // outside the try, so content that is not XML throws to the caller.
            if (msgDescr == null) {
                msgDescr = uniDoc.DocContent;
            }
            XmlDocument msgDescrXml = new XmlDocument();
            msgDescrXml.Load(new MemoryStream(msgDescr));
            XmlDocument confDoc = new XmlDocument();
            //Задача 2438 (исключение, если тег списокПриложений отсутствует в заявлении)
            try {
                //подтверждениеПолучения
                confDoc.LoadXml("<подтверждениеПолучения>" + 
                                    "<датаВремяПолучения></датаВремяПолучения>" + 
                                    "</подтверждениеПолучения>");
                
                //Дата и время получения заявления Регистратором (в формате ISO8601)
                confDoc.SelectSingleNode(@"/подтверждениеПолучения/датаВремяПолучения").InnerText = String.Format("{0:yyyy-MM-ddTHH:mm:ss}", System.DateTime.Now);
                //копирование /ответ/списокПриложений/приложение в /подтверждениеПолучения
                confDoc.SelectSingleNode(@"/подтверждениеПолучения").AppendChild(
                    confDoc.ImportNode(
                        msgDescrXml.SelectSingleNode(@"/ответ/списокПриложений"), true));
            } catch (Exception e) {
                RennefenLogger.warn("Ошибка формирования xml-подтверждения: " + e.Message + "\r\n" + e.StackTrace);
            }
            return confDoc;
        }
        //Конец задачи 2438
		
		#endregion
	}
}
