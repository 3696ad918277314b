/*
 * Configures 534 exchange for EDO participant information: document type UCHASTNIK, exchange
 * Участник, code 13. The base class sets the shared type codes and, before signing, attaches a
 * freshly built описание description file. Subclasses call its init and then set their own
 * direction code and confirmation settings. 13_07 and 13_04 answer with 13_08 and 13_06
 * confirmations and update the original document's external state; 13_02 records delivery; 13_08
 * and 13_06 describe the confirmations themselves. The states written to the original document are
 * CONFIRMED, DELIVERED, ACCEPTED and REJECTED.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;

using MelveLin.util;
using MelveLin.transport;
using MelveLin.mns;

using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.uchastnik
{
    public class ExchangeUchDocPlugin534 : ExchangeIncomingDocPlugin534
    {
        public const string UCHASTNIK = "UCHASTNIK"; // Участник

        protected override void init()
        {
            // Values assigned after base.init override the base, and each subclass overrides these
            // again after calling this init.
            base.init();
            docType = UCHASTNIK;

            mainDocType = "участник";
            mainDocTypeCode = "01";

            exchangeType = "Участник";
            exchangeTypeCode = "13";

            transactionType = "УчастникНП";
            transactionTypeCode = "01";

            descriptionFileName = "TR_ISUEDOSF.xml";
            descriptionDocType = "описание";  // Документ с описанием подтверждений или сообщений
            confirmationDocType = "извещениеОПолучении";
            confirmationDocTypeCode = "06";  // тип информационного сообщения - "Извещение о получении"        

            // Maps XML document type names to their type codes, for example квитанцияОПриеме to 04
            // and уведомлениеОбОтказе to 05.
            docTypeCodes = new Dictionary<string, string>();
            docTypeCodes["участник"] = "01";
            docTypeCodes["описание"] = "02"; // Документ с описанием подтверждений или сообщений
            docTypeCodes["подтверждениеДатыОтправки"] = "03";
            docTypeCodes["уведомлениеОбОтказе"] = "05";
            docTypeCodes["квитанцияОПриеме"] = "04";
            docTypeCodes["извещениеОПолучении"] = "извещениеОПолучении";
        }

        /// <summary>
        /// Rebuilds the описание attachment on every call. An existing one of that type is deleted
        /// first, so repeated signing replaces it instead of adding another.
        /// </summary>
        public override bool prepareToSign()
        {
            //удаляем старый вложенный тр-файл
            CourierAttachment att = CourierAttachment.get<CourierAttachment>("ATT_DOC_ID=@param1 and ATT_DOC_TYPE=@param2", document.Id, "описание");
            if (att != null) att.delete();

            string Id = document.getHeader("ИдПол");
            XmlDocument myXml = new XmlDocument();

            IFormatProvider culture = System.Globalization.CultureInfo.InvariantCulture;

            // The description holds the document code as КНД, the ИдПол header as КодНО, and the
            // ИдОперЭДО and ИдУчастЭДО headers. The header values are inserted as text into the
            // XML string before parsing.
            myXml.LoadXml(String.Format(
                @"<описание>
                    <КНД>{0}</КНД>
                    <КодНО>{1}</КодНО>                    
                    <ИдОперЭДО>{2}</ИдОперЭДО>
                    <ИдУчастЭДО>{3}</ИдУчастЭДО>    
                </описание>", document.Code, document.getHeader("ИдПол"), 
                             document.getHeader("ИдОперЭДО"), document.getHeader("ИдУчастЭДО")));

            // The description is saved in windows-1251 as TR_ISUEDOSF.xml with type описание,
            // which is the type the delete above searches for.
            document.attachFile(descriptionFileName, XmlUtil.saveIn1251(myXml), descriptionDocType, false);

            return true;

        }
    }

    /// <summary>
    /// Base for incoming participant messages. It uses the TC receive notification, turns
    /// confirmations off unless a subclass re-enables them, and names notice files with the IZ_
    /// prefix.
    /// </summary>
    public class ExchangeUchIncomingDocPlugin534 : ExchangeUchDocPlugin534
    {
        protected override ReceiveNotificationDoc createReceiveNotification()
        {
            ReceiveNotificationDoc res = new TCReceiveNotificationDoc();
            return res;
        }


        protected override void init()
        {
            base.init();
            docType = DOCTYPE534_IN_OUT;
            code = "incomingUch";
            isConfirmationNeeded = false;
            izvFilePrefix = "IZ_";
        }
    }

    // направление 13_07 - подтверждение доставки электронного документа в ИФНС (отправка)
    [CourierDocPlugin]
    public class ExchangeUchSOSDeliveryCnfrm534 : ExchangeUchIncomingDocPlugin534
    {
        protected override void init()
        {
            base.init();

            docType = DOCTYPE534_IN_OUT;
            code = "13_07";
            isServiceMsg = true;
            isConfirmationNeeded = true;
            confirmationDocType = "извещениеОПолучении";
            confirmationDocTypeCode = "06";
            mainDocType = "подтверждениеДатыОтправки";
        }

        /// <summary>
        /// Runs the base processing. Only when that succeeds does it pass the container and main
        /// document type to setOriginDocConfirmationDate.
        /// </summary>
        public override bool processIncoming(UniFormatContainer container)
        {
            bool result = false;

            result = base.processIncoming(container);

            if (result)
            {
                //устанавливаем в документе-основании(подтверждаемом) дату доставки в НО,
                // если таковая имеется в подтверждении - в ФНС принято решение, что подтверждение сразу не приходит в архив подтверждений, а лежит в основание
                 setOriginDocConfirmationDate(container, mainDocType);

            }

            return result;
        }

        protected override void updateOriginalDocState()
        {
            // Only an empty external state becomes CONFIRMED. If DELIVERED or ACCEPTED was already
            // set by an earlier message, this confirmation leaves it alone.
            if (string.IsNullOrEmpty(originalDocument.extState))
            {
                originalDocument.updateDocExtState("CONFIRMED");
            }
        }

        /// <summary>
        /// The confirmation is stored as 13_08, and its container below carries exchange 13 and
        /// transaction 08 to match.
        /// </summary>
        protected override void initConfirmationDoc(CourierDocument confirmationDoc)
        {
            confirmationDoc.setDocType(DOCTYPE534_IN_OUT, "13_08");
        }

        protected override void initConfirmationContainer(UniFormatContainer container)
        {
            container.ExchangeType = "Участник";
            container.ExchangeTypeCode = "13";
            container.TransactionType = "ИзвещениеПодтверждениеНП";
            container.TransactionTypeCode = "08";
        }
    }

    // направление 13_08 - подтверждение доставки электронного документа в НО (получение)
    [CourierDocPlugin]
    public class ExchangeUchSOSDeliveryCnfrm534NP : ExchangeUchDocPlugin534
    {
        /// <summary>
        /// 13_08 is itself a confirmation, so it asks for none. Its main document is the
        /// извещениеОПолучении notice with code 06.
        /// </summary>
        protected override void init()
        {
            base.init();

            docType = DOCTYPE534_IN_OUT;
            code = "13_08";
            transactionType = "ИзвещениеПодтверждениеНП";
            transactionTypeCode = "08";
            isServiceMsg = true;
            isConfirmationNeeded = false;
            mainDocType = "извещениеОПолучении";
            mainDocTypeCode = "06";
            confirmationDocType = "извещениеОПолучении";
            confirmationDocTypeCode = "06";
        }

    }

    // направление 13_04 - получение результата приема электронного документа
    [CourierDocPlugin]
    public class ExchangeUchNOCheckResult534 : ExchangeUchIncomingDocPlugin534
    {
        protected override void init()
        {
            base.init();

            docType = DOCTYPE534_IN_OUT;

            code = "13_04";

            confirmationDocType = "извещениеОПолучении";
            confirmationDocTypeCode = "06";  // тип информационного сообщения - "Извещение о получении"        

            transactionTypeCode = "04";
            isServiceMsg = true;
            isConfirmationNeeded = true;

        }

        /// <summary>
        /// Either the receipt or the rejection notice counts as the main document of a 13_04
        /// message.
        /// </summary>
        protected override bool isMainDoc(UniFormDocument uniDoc)
        {
            return uniDoc.DocType.Equals("квитанцияОПриеме") || uniDoc.DocType.Equals("уведомлениеОбОтказе");
        }

        protected override void initConfirmationDoc(CourierDocument confirmationDoc)
        {
            // Confirmed with a 13_06 receipt notice, matching the container codes set below.
            confirmationDoc.setDocType(DOCTYPE534_IN_OUT, "13_06");
        }

        protected override void initConfirmationContainer(UniFormatContainer container)
        {
            container.ExchangeType = "Участник";
            container.ExchangeTypeCode = "13";
            container.TransactionType = "ИзвещениеРезультатПриемаНП";
            container.TransactionTypeCode = "06";
        }

        protected override void updateOriginalDocState()
        {
                // Decides by type code: 04 (квитанцияОПриеме in docTypeCodes) gives ACCEPTED with
                // an INFO entry, and 05 (уведомлениеОбОтказе) gives REJECTED with a WARN entry.
                // Any other code leaves the original document untouched and writes no history.
                if (mainUniDocument.DocTypeCode == "04") //квитанция о приеме
                {
                    originalDocument.extState = "ACCEPTED";
                    originalDocument.addDocHistoryItem("INFO", "MAIL", "Документ загружен в ЭОД (квитанция о приеме)", document.Id);
                    originalDocument.updateDocExtState(originalDocument.extState);
                
                }
                else if (mainUniDocument.DocTypeCode == "05") //уведомление об отказе
                {
                    originalDocument.extState = "REJECTED";
                    originalDocument.addDocHistoryItem("WARN", "MAIL", "Документ отвергнут", document.Id);
                    originalDocument.updateDocExtState(originalDocument.extState); 
                
                }
        }

        // Переопределенный метод (задан КНД) проверки на соответствие типа документа КНД
        protected override void checkMainFileXml(UniFormDocument uniDoc)
        {
            // The schema is chosen from the document type before the base check runs. Any other
            // type gets an empty schema name.
            if (uniDoc.DocType == "квитанцияОПриеме")
                mainIncomingDocXsdFileName = KV_ON_XSD;
            else if (uniDoc.DocType == "уведомлениеОбОтказе")
                mainIncomingDocXsdFileName = UO_ON_XSD;
            else
                mainIncomingDocXsdFileName = "";

            base.checkMainFileXml(uniDoc);
        }
    }

    // направление 13_06  — получение результата приема электронного документа (подтверждение)
    [CourierDocPlugin]
    public class ExchangeUchNOCheckResult534Cnfrm : ExchangeUchIncomingDocPlugin534
    {
        protected override void init()
        {
            base.init();

            docType = DOCTYPE534_IN_OUT;
            exchangeType = "Участник";
            exchangeTypeCode = "13";

            transactionType = "ИзвещениеРезультатПриемаНП";
            transactionTypeCode = "06";

            // With these values code becomes 13_06.
            code = exchangeTypeCode + "_" + transactionTypeCode;

            mainDocType = "извещениеОПолучении";
            mainDocTypeCode = "06";

            isServiceMsg = true;
        }
    }

    // направление 13_02 — подтверждение доставки документа в НО
    [CourierDocPlugin]
    public class ExchangeUchNODeliveryCnfrm534 : ExchangeUchIncomingDocPlugin534
    {
        protected override void init()
        {
            base.init();

            docType = DOCTYPE534_IN_OUT;
            mainDocType = "извещениеОПолучении";
            transactionType = "ИзвещениеУчастникНО";
            transactionTypeCode = "02";

            // code becomes 13_02.
            code = "13_" + transactionTypeCode;
            isServiceMsg = true;

            mainIncomingDocXsdFileName = IZ_ON_XSD;
        }

        protected override void updateOriginalDocState()
        {
            originalDocument.addDocHistoryItem("INFO", "MAIL", "Документ доставлен в НО (пришло извещение о получении)", document.Id);
            // The history entry is always written, but the state moves to DELIVERED only from
            // empty or CONFIRMED. An original already marked ACCEPTED or REJECTED keeps that
            // state.
            if (string.IsNullOrEmpty(originalDocument.extState) || originalDocument.extState == "CONFIRMED")
            {
                originalDocument.updateDocExtState("DELIVERED");
            }
        }
    }

}
