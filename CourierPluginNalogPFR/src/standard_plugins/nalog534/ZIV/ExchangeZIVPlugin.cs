/*
 * Base exchange plugin for ZIV requests. init fills the container identifiers (exchange
 * ЗапросНаВыписку/99999, transaction ЗапросНП/01, main part запрос/01 as plain866) and the map
 * from part names to codes. The subclasses in this namespace call base.init and then override the
 * fields for their own message. Before signing, prepareToSign builds the описание attachment from
 * the document's content XML.
 */
using System.Collections.Generic;
using MelveLin.transport;
using Courier.NET.engine;
using System.Xml;
using Courier.NET.DB;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ZIV
{
    [CourierDocPlugin]
    public class ExchangeZIVPlugin : ExchangeIncomingDocPlugin534
    {
        public const string COURIER_DOCTYPE = "NALOG534ZIV";

        protected override void init()
        {
            base.init();

            docType = COURIER_DOCTYPE;
            mainDocType = "запрос";
            mainDocTypeCode = "01";
            mainDocContentType = "plain866";
            exchangeType = "ЗапросНаВыписку";
            exchangeTypeCode = "99999";
            transactionType = "ЗапросНП";
            transactionTypeCode = "01";
            descriptionFileName = "TR_INFVIP.xml";
            descriptionDocType = "описание";

            // Maps each part name to its two-digit code, for example протокол to 05 and
            // извещениеОПолучении to 07; the subclasses use these same codes in mainDocTypeCode.
            docTypeCodes = new Dictionary<string, string>();
            docTypeCodes["описание"] = "02";
            docTypeCodes["подтверждениеДатыОтправки"] = "04";
            docTypeCodes["протокол"] = "05";
            docTypeCodes["запрос"] = "01";
            docTypeCodes["доверенность"] = "03";
            docTypeCodes["информационнаяВыписка"] = "06";
            docTypeCodes["извещениеОПолучении"] = "07";
        }

        public override bool prepareToSign()
        {
            // Always returns true; an exception from generateDescription propagates to the caller
            // instead.
            generateDescription();
            return true;
        }

        protected void generateDescription()
        {
            // A previous описание attachment is deleted so that repeated signing does not leave an
            // old description beside the new one.
            CourierAttachment att = CourierAttachment.get<CourierAttachment>
                ("ATT_DOC_ID=@param1 and ATT_DOC_TYPE=@param2", document.Id, "описание");

            if (att != null) att.delete();

            XmlDocument xml = new XmlDocument();
            xml.LoadXml(document.getDocContentXML());

            XmlNode docnode = document.getDocumentXmlNode(xml);

            XmlDocument xmlDoc = new XmlDocument();
            XmlElement root = XmlUtil.AppendNode(xmlDoc, "описание", null);

            XmlUtil.AppendNode(root, "имяФайла", document.filename);
            // Date and TaxCode must exist under the document node; otherwise SelectSingleNode
            // returns null and reading InnerText throws.
            XmlUtil.AppendNode(root, "датаВыписки", docnode.SelectSingleNode("Date").InnerText);
            XmlUtil.AppendNode(root, "НОПоМестуУчета", docnode.SelectSingleNode("TaxCode").InnerText);
            // The same TaxCode fills both the НОПоМестуУчета and НОПоМестуНахождения fields.
            XmlUtil.AppendNode(root, "НОПоМестуНахождения", docnode.SelectSingleNode("TaxCode").InnerText);

            // Saved in Windows-1251 as TR_INFVIP.xml with part type описание, the same type the
            // lookup above deletes.
            document.attachFile(descriptionFileName, XmlUtil.saveIn1251(xmlDoc), "описание", false);
        }
    }
}
