/*
 * Outgoing exchange plugin for UT229 documents. init sets the container names and codes and maps
 * each attachment type name to its two-digit code. prepareToSign replaces the описание attachment
 * with a fresh TR_PROTDOC.xml built from the document code and the ИдПол header, and
 * getAttachments lists every attachment except that описание. After a send, an ON_DOCNPNO file
 * also updates the related incoming ON_DOCNPNO document.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using MelveLin.transport;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;


namespace CourierPluginNalogPFR.standard_plugins.nalog534.ut229
{

    [CourierDocPlugin]
    public class ExchangeUT229DocPlugin534 : ExchangeIncomingDocPlugin534
    {

        /// <summary>
        /// Doc type name; the incoming subclasses replace docType in their own init.
        /// </summary>
        public const string UT229 = "UT229";

        protected override void init() {

            // base.init runs first, so the assignments below take precedence over anything it
            // sets.
            base.init();
            docType = UT229;
            mainDocType = "представление";
            mainDocTypeCode = "01";
            exchangeType = "Представление";
            exchangeTypeCode = "12";
            transactionType = "ПредставлениеНП";
            transactionTypeCode = "01";
            

            descriptionFileName = "TR_PROTDOC.xml";
            descriptionDocType = "описание";
            confirmationDocType = "извещениеОПолучении";
            confirmationDocTypeCode = "08";

            // A new dictionary replaces any map set by the base, so only these eight type names
            // have codes.
            docTypeCodes = new Dictionary<string, string>();
            docTypeCodes["представление"] = "01";
            docTypeCodes["описание"] = "02";
            docTypeCodes["подтверждениеДатыОтправки"] = "05";
            docTypeCodes["уведомлениеОбОтказе"] = "07";
            docTypeCodes["квитанцияОПриеме"] = "06";
            docTypeCodes["доверенность"] = "04";
            docTypeCodes["приложение"] = "03";
            docTypeCodes["извещениеОПолучении"] = "08";
        }


        

        protected override List<CourierAttachment> getAttachments() {
            return CourierAttachment.getAll("ATT_DOC_ID=@param1 and ATT_DOC_TYPE!=@param2", "", document.Id, "описание");
        }

         

        /// <summary>
        /// Empty override: no extra parsing of the main document is done.
        /// </summary>
        protected override void parseMainDocument() {

        }

        public override bool prepareToSign() {

            //обновляем приложения, удаля описание и генерируя его занаво            
            CourierAttachment att = CourierAttachment.get("ATT_DOC_ID=@param1 and ATT_DOC_TYPE=@param2", document.Id, "описание");
            // The old описание is deleted first, so repeated preparation leaves a single
            // description attachment.
            if (att != null) att.delete();

            //генерим новое описание
            string TaxCode = document.getHeader("ИдПол");
            
            XmlDocument fileDesc = new XmlDocument();
            IFormatProvider format = CultureInfo.InvariantCulture;
            // The description carries the document code as КНД and the ИдПол header as КодНО, and
            // is saved in windows-1251 under descriptionFileName.
            fileDesc.LoadXml(string.Format(@"<описание>
                    <КНД>{0}</КНД>
                    <КодНО>{1}</КодНО>                    
                </описание>",document.Code,document.getHeader("ИдПол")));
            document.attachFile(descriptionFileName,
                                XmlUtil.saveIn1251(fileDesc),
                                "описание", false);       
      
            return true;
        }



        protected override List<CourierSignature> ReorderSign(List<CourierSignature> signs, bool getWarnings)
        {            
            // For code 1110310 the signatures keep the order they were given; every other code
            // uses the base reordering.
            if(document.Code=="1110310")
            {
                //для представления для федеральных клиентов от ЕФС-1 обратного порядка подписи не надо
                return signs;
            }
            return base.ReorderSign(signs, getWarnings);
        }

        public override void afterDocumentSent()
        {
            // The base post-send handling runs before the related document is updated.
            base.afterDocumentSent();

            // если документ отправляется связанный с требованием (опись) и связанный документ "старше" его (исходное требование), то поднимаем
            if(document.filename.ToUpper().StartsWith("ON_DOCNPNO"))
            {
                // The related document is looked up only when relatedDocId is set and points to a
                // different document.
                if(document.relatedDocId!=null && document.relatedDocId!=document.Id)
                {
                    CourierDocument origDoc = CourierDocument.getById<CourierDocument>((int)document.relatedDocId);
                    // The related document must exist, be incoming and also be an ON_DOCNPNO file.
                    // Its extended state is raised to ANSWER_SENT through the shared priority
                    // function, and a history entry linked to this document is added.
                    if (origDoc!=null && origDoc.isIncoming && origDoc.filename.ToUpper().StartsWith("ON_DOCNPNO"))
                    {
                        RennefenLogger.info("Изменяем расширенный статус исходного требования после отправки описи");
                        origDoc.updateExtStateByPriority("ANSWER_SENT", ExchangeDocPlugin534Base.getStatePriority, true);
                        origDoc.addDocHistoryItem("INFO", "MAIL", "Ответная опись отправлена", document.Id);
                    }
                }
                    
            }
        }

    }
}
