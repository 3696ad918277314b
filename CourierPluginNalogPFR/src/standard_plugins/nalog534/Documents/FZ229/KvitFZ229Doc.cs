/*
 * Builds the body of a receipt for an FZ-229 information message, filling docNode from infSoob, a
 * send-confirmation document and origContainer. The two-argument constructor stores the message
 * and parses the confirmation into SvedPodtvNode. fillDocumentNode then copies the recipient and
 * adds the accepted file and attachment names, the dates and the base class's sender and payer
 * blocks. It ends with the official's name, taken from the signing certificate the local
 * organization chooses.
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
    public class KvitFZ229Doc : ResponseFZ229DocBase
    {
        public KvitFZ229Doc () : base()
        {
            knd = "1167001";
            formatVersion = "5.03";
        }
        /// <summary>Создаёт квитанцию для информационного сообщения</summary>
        /// <param name="doc">Информационное сообщение</param>
        /// <param name="podtvDoc">Подтверждение даты отправки</param>
        public KvitFZ229Doc (FZ229InfSoobDoc doc, UniFormDocument podtvDoc) : this()
        {
            infSoob = doc;
            // ParsePodtv sets SvedPodtvNode, whose ДатаОтпр and ВремяОтпр fill ДатаНапр and
            // ВремНапр below; the parameterless constructor leaves it unset.
            ParsePodtv(podtvDoc);
        }

        /// <summary>
        /// заполнение узла документа квитанции
        /// </summary>
        protected override void fillDocumentNode(XmlElement docNode)
        {
            XmlDocument xml = docNode.OwnerDocument;
            XmlUtil.setAttrValue(docNode, "КНД", knd);

            XmlNode svPolDokNode = xml.CreateElement("СвПолДок");
            docNode.AppendChild(svPolDokNode);
            //Отправитель - Юридическое лицо/Физическое лицо
            string inn = infSoob.rcptInfo.inn;
            // An INN of length 10 selects ОтпрЮЛ; any other length, such as 12, selects ОтпрФЛ.
            string polElement = inn.Length == 10 ? "ОтпрЮЛ" : "ОтпрФЛ";
            XmlUtil.CopyNode(XmlUtil.getFirstSubnode(infSoob.rcptNode), polElement, svPolDokNode);

            //здесь добавляем элементы
            XmlNode svKvitNode = xml.CreateElement("СвКвит");

            XmlNode imyaPrinFile = xml.CreateElement("ИмяПринятФайла");
            imyaPrinFile.InnerText = infSoob.idFile;
            svKvitNode.AppendChild(imyaPrinFile);
            //вложения
            fillAttachmentsNode(svKvitNode);

            docNode.AppendChild(svKvitNode);
            // ДатаПрин and ДатаПост both take the current date, in dd.MM.yyyy, at the moment the
            // receipt is built.
            XmlUtil.setAttrValue(svKvitNode, "ДатаПрин", DateTime.Now.ToString("dd.MM.yyyy"));
            XmlUtil.setAttrValue(svKvitNode, "КНД", "1184001"); //КНД вида спецсообщения
            string docTitle = "Информационное сообщение о направляемом документе (документах)"; //вид документа сообщения
            XmlUtil.setAttrValue(svKvitNode, "НаимВидДок", docTitle);
            XmlUtil.setAttrValue(svKvitNode, "ДатаНапр", XmlUtil.getAttrValue(SvedPodtvNode, "ДатаОтпр"));
            XmlUtil.setAttrValue(svKvitNode, "ВремНапр", XmlUtil.getAttrValue(SvedPodtvNode, "ВремяОтпр"));
            XmlUtil.setAttrValue(svKvitNode, "ДатаПост", DateTime.Now.ToString("dd.MM.yyyy"));

            // These go after СвКвит, giving the order СвПолДок, СвКвит, СвОтпрДок, an optional
            // НОПром, СвАдр, then ФИОДолж.
            addNONode(docNode, xml);
            addNPNode(docNode, xml);

            //ФИО должностного лица
            CourierCert senderCert = CourierEngine.Instance.LocalOrganization.chooseCryptCertForSignFromMY(); // obtain certificate
            if (senderCert == null)
                throw new Exception("Не был выбран сертификат для подписи квитанции!");
            // The split makes at most three parts, and extra words stay in the third: "A B C D"
            // gives A, B and "C D". A missing part makes the index throw, and the catch falls back
            // to a single space.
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
            // Underscores become spaces in the first and middle names only, not in the surname.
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
            //Добавление
            docNode.AppendChild(FIODlzhnd);
        }
    }
}
