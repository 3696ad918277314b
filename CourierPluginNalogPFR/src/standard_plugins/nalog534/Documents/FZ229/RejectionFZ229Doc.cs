/*
 * Builds the body of a rejection notice for an FZ-229 information message; the two-argument
 * constructor stores the message and parses the confirmation into SvedPodtvNode. fillDocumentNode
 * copies the recipient and adds the sender and payer blocks. It then adds СведУведОтказ, which
 * holds the general data (send date and time, message date, accepted file and attachment names)
 * and one error entry built from ErrorCode, ErrorMsg and InnerException. The official's name from
 * the chosen signing certificate comes last.
 */
using System;
using System.Xml;

using Courier.NET.engine;
using Courier.NET.DB;
using MelveLin.transport;
using MelveLin.util;

using CourierPluginNalogPFR.standard_plugins.nalog534.Documents.FZ229;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.Documents.FZ229
{
    public class RejectionFZ229Doc : ResponseFZ229DocBase
    {
        /// <summary>
        /// Set ErrorMsg, ErrorCode and InnerException before filling; empty values are replaced by
        /// defaults.
        /// </summary>
        public string ErrorMsg { get; set; }
        public string ErrorCode { get; set; }
        public Exception InnerException { get; set; }

        public RejectionFZ229Doc () : base()
        {
            knd = "1167003";
            formatVersion = "5.02";
        }

        public RejectionFZ229Doc(FZ229InfSoobDoc doc, UniFormDocument podtvDoc) : this()
        {
            infSoob = doc;
            ParsePodtv(podtvDoc);
        }

        /// <summary>
        /// заполнение узла документа уведомления об отказе
        /// </summary>
        protected override void fillDocumentNode(XmlElement docNode)
        {
            XmlDocument xml = docNode.OwnerDocument;
            XmlUtil.setAttrValue(docNode, "КНД", knd);

            XmlNode svPolDokNode = xml.CreateElement("СвПолДок");
            docNode.AppendChild(svPolDokNode);
            //Отправитель - Юридическое лицо/Физическое лицо
            string inn = infSoob.rcptInfo.inn;
            // The recipient is copied under ПолЮЛ when the INN has length 10, and under ПолФЛ
            // otherwise.
            string polElement = inn.Length == 10 ? "ПолЮЛ" : "ПолФЛ";
            XmlUtil.CopyNode(XmlUtil.getFirstSubnode(infSoob.rcptNode), polElement, svPolDokNode);

            // Here the sender and payer blocks come before СведУведОтказ, whereas in the receipt
            // they follow СвКвит.
            addNONode(docNode, xml);
            addNPNode(docNode, xml);

            //здесь добавляем элементы
            XmlNode svKvitNode = xml.CreateElement("СведУведОтказ");
            docNode.AppendChild(svKvitNode);

            XmlNode obSvUved = xml.CreateElement("ОбщСвУвед");
            XmlUtil.setAttrValue(obSvUved, "ДатаНапр", XmlUtil.getAttrValue(SvedPodtvNode, "ДатаОтпр"));
            XmlUtil.setAttrValue(obSvUved, "ВремНапр", XmlUtil.getAttrValue(SvedPodtvNode, "ВремяОтпр"));
            // ДатаПост comes from the message's DocDate, not from the current date.
            XmlUtil.setAttrValue(obSvUved, "ДатаПост", infSoob.DocDate.ToString("dd.MM.yyyy"));
            svKvitNode.AppendChild(obSvUved);

            XmlNode imyaPrinFile = xml.CreateElement("ИмяПринятФайла");
            imyaPrinFile.InnerText = infSoob.idFile;
            obSvUved.AppendChild(imyaPrinFile);
            //вложения
            fillAttachmentsNode(obSvUved);

            XmlNode perechVyavlNar = xml.CreateElement("ПеречВыявНар");
            svKvitNode.AppendChild(perechVyavlNar);
            XmlNode kodOshNode = xml.CreateElement("КодОш");
            // The defaults are written back to the properties, so after filling, ErrorCode and
            // ErrorMsg return the defaults if they were empty.
            if (string.IsNullOrEmpty(ErrorCode)) ErrorCode = "0000000002";
            kodOshNode.InnerText = ErrorCode;
            perechVyavlNar.AppendChild(kodOshNode);
            if (string.IsNullOrEmpty(ErrorMsg)) ErrorMsg = "(ошибка обработки)";
            XmlNode textOshNode = xml.CreateElement("ТекстОш");
            // When an inner exception is present, its message follows on a new line, giving
            // "(ошибка обработки)\r\n" plus that message.
            textOshNode.InnerText = ErrorMsg + ((InnerException != null) ? "\r\n" + InnerException.Message : "");
            perechVyavlNar.AppendChild(textOshNode);

            //ФИО должностного лица
            CourierCert senderCert = CourierEngine.Instance.LocalOrganization.chooseCryptCertForSignFromMY(); // obtain certificate
            // The throw aborts the fill, leaving the nodes appended so far in docNode.
            if (senderCert == null)
                throw new Exception("Не был выбран сертификат для подписи отказа!");
            // The name is split into at most three parts, as in the receipt; a missing part falls
            // back to a single space through the caught index error.
            string[] FIODlzh = senderCert.OwnerFIO.Split(new string[] { " " }, 3, StringSplitOptions.RemoveEmptyEntries); //разбираем ФИО            
            string val = "";
            XmlNode FIODlzhnd = xml.CreateElement("ФИОДолж");
            try
            {
                val = FIODlzh[0];
            }
            catch 
            {
                val = " ";
            }
            XmlUtil.setAttrValue(FIODlzhnd, "Фамилия", val);
            try
            {
                val = FIODlzh[1];
            }
            catch 
            { 
                val = " "; 
            }
            XmlUtil.setAttrValue(FIODlzhnd, "Имя", val.Replace('_', ' '));
            try
            {
                val = FIODlzh[2];
            }
            catch 
            { 
                val = " "; 
            }
            XmlUtil.setAttrValue(FIODlzhnd, "Отчество", val.Replace('_', ' '));
			docNode.AppendChild(FIODlzhnd);
		}
    }
}
