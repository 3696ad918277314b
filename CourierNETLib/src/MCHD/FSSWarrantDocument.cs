/*
 * Parses a power-of-attorney XML document issued by the FSS into the shared base fields. The
 * constructor checks the root tag and reads the number and dates from the generalInfo block. Each
 * owner element becomes an organisation record in Doveritels, and each representative element
 * becomes a person record in Predstavitels. A person's data comes either from explicit name fields
 * or from the subject of an embedded base64 certificate, and any unexpected tag aborts parsing
 * with an exception.
 */
using MelveLin.util;
using System;
using System.IO;
using System.Xml;

namespace CourierNETLib.MCHD
{
    /// <summary>
    /// Класс, описывающий документ МЧД от ФСС для отправки в ФНС
    /// </summary>
    public class FSSWarrantDocument : AMCHDDocument
    {
        /// <summary>
        /// Выполняет разбор файла МЧД от ФСС
        /// </summary>
        /// <param name="content">MCHD</param>
        public FSSWarrantDocument(byte[] content)
        {
            XmlDocument xml = new XmlDocument();
            xml.Load(new MemoryStream(content));

            XmlElement topNode = xml.DocumentElement;
            // The check uses LocalName, so a namespace prefix on the root is accepted; any other
            // root throws before any field is filled.
            if (topNode.LocalName != "powerOfAttorney") throw new Exception("Корневой тэг <" + topNode.LocalName + "> не равен <powerOfAttorney>");
            // GetElementsByTagName searches the whole document by full tag name, and only the
            // first match is read.
            XmlNode generalInfoNode = xml.GetElementsByTagName("generalInfo")[0];
            MCHDNumber = XmlUtil.getFirstSubnodeByTagLocalName(generalInfoNode, "uuid")?.InnerText;
            // FSS documents carry no notary number, so it is set to an empty string rather than
            // left null.
            NotaryDoverNumber = "";
            // The start and issue dates share the startDate value. A missing value gives null
            // through parseDate, while text that is not in yyyy-MM-dd form throws FormatException.
            StartDate = IssueDate = parseDate(XmlUtil.getFirstSubnodeByTagLocalName(generalInfoNode, "startDate")?.InnerText);
            EndDate = parseDate(XmlUtil.getFirstSubnodeByTagLocalName(generalInfoNode, "endDate")?.InnerText);
            // Every owner element anywhere in the document is taken in document order, so several
            // owners give several entries.
            XmlNodeList doveritels = xml.GetElementsByTagName("owner");
            foreach (XmlNode dovNode in doveritels)
            {
                Doveritels.Add(new SvedOrgFSS(dovNode));
            }
            XmlNodeList predstavitels = xml.GetElementsByTagName("representative");
            foreach (XmlNode dovNode in predstavitels)
            {
                Predstavitels.Add(new SvedFLFSS(dovNode));
            }
        }
        /// <summary>
        /// Юрлицо
        /// </summary>
        public class SvedOrgFSS : SvedOrg
        {
            /// <summary>
            /// Конструктор
            /// </summary>
            /// <param name="node">Узел с информацией</param>
            public SvedOrgFSS(XmlNode node)
            {
                // Only the first child is inspected, and it must be legalOrganization; any other
                // first child throws.
                XmlNode orgNode = node.ChildNodes[0];
                if (orgNode.LocalName == "legalOrganization")
                {
                    Name = XmlUtil.getSubNodeText(orgNode, "fullName");
                    INN = XmlUtil.getSubNodeText(orgNode, "inn");
                    OGRN = XmlUtil.getSubNodeText(orgNode, "ogrn");
                    KPP = XmlUtil.getSubNodeText(orgNode, "kpp");
                }
                else
                    throw new Exception("Неожиданный тэг информации об организации: " + orgNode.LocalName);
            }
        }
        /// <summary>
        /// Физлицо
        /// </summary>
        public class SvedFLFSS : SvedFL
        {
            /// <summary>
            /// Конструктор
            /// </summary>
            /// <param name="node">Узел с информацией</param>
            public SvedFLFSS(XmlNode node)
            {
                XmlNode flNode = node.ChildNodes[0];
                if (flNode.LocalName == "person")
                {
                    // The three name parts are joined with spaces and trimmed, so an empty middle
                    // name drops the trailing space: "A B " becomes "A B".
                    Name = (XmlUtil.getSubNodeText(flNode, "lastName") + " " + XmlUtil.getSubNodeText(flNode, "firstName") + " " + XmlUtil.getSubNodeText(flNode, "middleName")).Trim();
                    SNILS = XmlUtil.getSubNodeText(flNode, "snils");
                    INN = XmlUtil.getSubNodeText(flNode, "inn");
                }
                else if (flNode.LocalName == "certificate")
                {
                    // The certificate element holds base64 certificate bytes; invalid base64 makes
                    // FromBase64String throw FormatException.
                    System.Security.Cryptography.X509Certificates.X509Certificate2 cert = CryptUtils.getCertFromBytes(System.Convert.FromBase64String(flNode.InnerText));
                    // Name, INN and SNILS are taken from the parsed certificate subject; KPP and
                    // OGRN keep their empty defaults.
                    System.Collections.Generic.Dictionary<string, string> keyVals = ASN1Parser.parse(cert.Subject);
                    Name = ASN1Parser.getName(keyVals);
                    INN = ASN1Parser.getOwnerINNFL(keyVals);
                    SNILS = ASN1Parser.getSnils(keyVals);
                } 
                else
                    throw new Exception("Не нашли тэг person или certificate внутри блока физлица");
            }
        }
    }
}
