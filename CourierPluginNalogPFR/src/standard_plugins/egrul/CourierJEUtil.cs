/*
 * Builds and parses the XML "JE" container exchanged with the ЕГРН operator. On the outgoing side,
 * generateJEXml writes a document element with four service fields and then the non-empty field
 * values. prepareJEContainer then adds a sign element for each stored signature, zips the XML
 * under the document's file name and encrypts it for the given certificates.
 * generateJESignableData reduces any such XML to the byte sequence that signatures cover. On the
 * incoming side, parseCourierJEContainer loads the XML, stores those bytes, copies the fields into
 * the document, optionally verifies signatures against the same bytes and attaches the files.
 * Changing the byte layout therefore changes what every signature must cover.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using MelveLin.engine;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.VisualComponents;
using Courier.NET.engine;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Pkcs;
using Courier.NET.GUI;

namespace CourierPluginNalogPFR.standard_plugins.egrul
{
    /// <summary>
    /// Упаковщик документа в контейнер, пригодный для обработки системой ЕГРН/ЕГРИП
    /// </summary>
    public class CourierJEUtil
    {
        /// <summary>
        /// Date part of the sign timestamp, e.g. 13 Feb 2015 gives "20150213".
        /// </summary>
        private const string DATE_FORMAT = "yyyyMMdd";
        private const string CARET_RETURN = "\n"+"";
        /// <summary>
        /// Written as the algorithm attribute of every signkey element in prepareJEContainer.
        /// </summary>
        public const string GOST_3410_01_ASN = "GOST_3410_01_ASN";

        /// <summary>
        /// Формирование XML документа для использования в контейнере НСИ
        /// Порядок полей сохранен в соответствии с образцом от НСИ.
        /// </summary>
        /// <param name="form"></param>
        /// <param name="EGRNOperator"></param>
        /// <returns></returns>
        public static string generateJEXml(CourierDocumentBaseForm form, CourierAbonent EGRNOperator)
        {
            // Service fields come first. Control values are appended after them into the same
            // single fieldlist, in the order getAllDatafieldControls returns the controls.
            var xmldoc = generateJEXmlServiceFields(form.Document);
            var fldlist = xmldoc.GetElementsByTagName("fieldlist");
            XmlNode fldNode = fldlist[0];

            var vcrlst = VisualComponentUtils.getAllDatafieldControls(form);
            foreach (var vc in vcrlst)
            {
                string value = vc.getValue();
                // Empty values are left out entirely, so they appear neither in the container nor
                // in the signable bytes built from it.
                if (string.IsNullOrEmpty(value)) 
                    continue;

                // <field name="PropField0">...</field>
                var fld = fldNode.AppendNode("field", value);
                fld.setAttrValue("name", vc.XmlTagName);
            }

            return xmldoc.getXmlString(Encoding.UTF8);
        }

        public static string getXmlDocFieldValue(XmlNode fld)
        {
            // Reads the value attribute, passing the inner text as the second argument, then
            // trims. Attribute-style and text-style fields therefore give the same string, and
            // whitespace-only values become empty.
            return fld.getAttrValue("value", fld.InnerText).Trim();
        }

        /// <summary>
        /// Выгрузка документа в XML для последующей упаковки в контейнер
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static string generateJEXml(CourierDocument doc)
        {
            System.Xml.XmlDocument xmldoc = generateJEXmlServiceFields(doc);
            var fldlst = xmldoc.GetElementsByTagName("fieldlist");
            XmlNode fldNode = fldlst[0];
            var fldDoc = doc.getDocumentXmlNode();
            // Each child element of the stored document node becomes one field, and its element
            // name becomes the field's name attribute.
            foreach (XmlNode fld in fldDoc.ChildNodes)
            {
                string value = getXmlDocFieldValue(fld);
                // Values are already trimmed here, so whitespace-only fields are skipped like
                // empty ones.
                if (string.IsNullOrEmpty(value)) 
                    continue;

                // <field name="PropField0">...</field>
                var fld2 = fldNode.AppendNode("field", value);
                fld2.setAttrValue("name", fld.Name);
            }

            return xmldoc.getXmlString(Encoding.UTF8);
        }

        public static string getEGRNJEUid(CourierAbonent abonent)
        {
            // Lower-casing first makes identifiers that differ only in case produce the same id.
            // Only the first eight characters of the MD5 string are kept. A null subjectIdentifier
            // throws on ToLower.
            return CryptUtils.calcMD5(abonent.subjectIdentifier.ToLower()).Substring(0, 8);
        }

        /// <summary>
        /// Формирование нулевого дерева XML для дальнейшего заполнения
        /// </summary>
        /// <returns></returns>
        private static XmlDocument generateJEXmlServiceFields(CourierDocument doc)
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlNode docNode = xmlDoc.CreateElement("document");
            xmlDoc.AppendChild(docNode);
            docNode.setAttrValue("type", doc.docType);
            docNode.setAttrValue("id", doc.Id.ToString() ?? "");
            docNode.setAttrValue("creator", "EGRUL_ORG");
            // формат - "2015/02/13 12:56:14";
            string created = doc.createDate.Value.ToString("yyyy.MM.dd HH:mm:ss").Replace(".","/");
            docNode.setAttrValue("created", created);

            var fldList = xmlDoc.CreateElement("fieldlist");
            docNode.AppendChild(fldList);

            XmlNode fld;
  
            // These four fields are added in a fixed order, but the signable bytes sort fields by
            // name, so this order affects only the XML text.
            fld = fldList.AppendNode("field", doc.getRecipient().subjectIdentifier);
            fld.setAttrValue("name", "USystemName");

            fld = fldList.AppendNode("field", CourierEngine.Instance.LocalOrganization.Name);
            fld.setAttrValue("name", "OrgName");

            //КГН_КПП
            fld = fldList.AppendNode("field", CourierEngine.Instance.LocalOrganization.code+"_"+CourierEngine.Instance.LocalOrganization.getExtProperty("КПП"));
            fld.setAttrValue("name", "OrgSystemName");

            // это НП-отправитель, сейчас всегда равен тем полям, что и у отправителя
            fld = fldList.AppendNode("field", getEGRNJEUid(CourierEngine.Instance.LocalOrganization));
            fld.setAttrValue("name", "Uid");

	        return xmlDoc;
        }

        /// <summary>
        /// Формирвоание данных документа для подписи
        /// </summary>
        /// <returns></returns>
        public static byte[] generateJESignableData(XmlDocument xml)
        {
            // Layout: "<info>" with type, id and created lines, then "<fieldlist>" with sorted
            // name=value lines, each line ended by '\n'. After that come the raw bytes of each
            // attachment, each preceded by a header line.
            StringBuilder sb = new StringBuilder();
            sb.Append("<info>\n");
            // Only the first document element is read, so its type, id and created attributes are
            // the ones covered by a signature.
            XmlNode infoNode = xml.GetElementsByTagName("document")[0];
            sb.Append( "type=").Append(infoNode.getAttrValue("type")).Append('\n');
            sb.Append( "id=").Append(infoNode.getAttrValue("id")).Append('\n');
            string created = infoNode.getAttrValue("created");
            // Values longer than ten characters are reduced to the digits at positions 0-3, 5-6
            // and 8-9: "2015/02/13 12:56:14" becomes "20150213". Ten characters or fewer pass
            // through unchanged.
            if(created.Length>10)
                created = created.Substring(0, 4) + created.Substring(5, 2) + created.Substring(8, 2);
            sb.Append("created=").Append(created).Append('\n');
            sb.Append("</info>\n");
            sb.Append("<fieldlist>\n");
            fillFieldList(xml, sb);
            sb.Append("</fieldlist>\n");

            var ms = new MemoryStream();
            byte[] contentBytes = Encoding.UTF8.GetBytes(sb.ToString());
            ms.Write(contentBytes,0,contentBytes.Length);
            //подключаем вложения
            XmlNodeList attachectNds = xml.GetElementsByTagName("attach");
            foreach (XmlNode attNd in attachectNds)
            {
                // Attachment data is stored as hex text in attdata and is decoded to raw bytes
                // before writing.
                byte[] attContent = TextUtils.HexStringToByteArray(XmlUtil.getFirstSubnodeByTag(attNd, "attdata").InnerText);
                string attName = Guid.NewGuid().ToString();
                List<XmlNode> attFldNds = attNd.getSubnodesByTag("field");
                // If several FileName fields are present, the last one wins. Without any, the name
                // is a newly generated GUID, so the header line differs between calls.
                foreach (XmlNode attFldNd in attFldNds)
                {
                    if (attFldNd.getAttrValue("name") == "FileName")
                        attName = attFldNd.InnerText;
                }
                string attType = attNd.getAttrValue("type");
                var sbAtt = new StringBuilder(1024);
                sbAtt.Append("ATTACH \""); sbAtt.Append(attType); sbAtt.Append("\" \""); sbAtt.Append(attName);sbAtt.Append("\" ");
                // The header is ATTACH "type" "name" followed by the decoded length in bytes and a
                // newline. The content follows immediately with no separator, e.g. ATTACH "x"
                // "a.pdf" 3 and then three bytes.
                sbAtt.Append(attContent.Length); sbAtt.Append('\n');
                byte[] attContentBytes = Encoding.UTF8.GetBytes(sbAtt.ToString());
                ms.Write(attContentBytes, 0, attContentBytes.Length);

                ms.Write(attContent, 0, attContent.Length);
            }

            return ms.ToArray();
        }

        /// <summary>
        /// Преобразование списка полей к виду пригодному для вывода
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="sb"></param>
        protected static void fillFieldList(XmlDocument xml, StringBuilder sb)
        {
            // Only direct field children of the first fieldlist are used, so attachment fields
            // nested inside attach elements are not included here.
            List<XmlNode> fields = xml.GetElementsByTagName("fieldlist")[0].getSubnodesByTag("field");
            var flds = new List<string>();
            foreach (XmlNode fld in fields)
            {
                flds.Add(fld.getAttrValue("name") + "=" + getXmlDocFieldValue(fld));
            }
            string[] arr = flds.ToArray();
            // Ordinal sorting makes the order independent of culture and of XML order. Uppercase
            // sorts before lowercase, so "USystemName" comes before "Uid" because 'S' is less than
            // 'i'. Duplicate names are all kept.
            Array.Sort(arr, StringComparer.Ordinal);
            foreach (string fld in arr)
                sb.Append(fld + '\n');
        }

        /// <summary>
        /// Упаковка документа в контейнер формата EGRN_JE
        /// ВНИМАНИЕ! сертификаты получателя необходимо указывать ВРУЧНУЮ, ИНАЧЕ НС и другие ведомства германии не смогут прочитать контейнер!
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="rcptCerts"></param>
        /// <returns></returns>
        public static byte[] prepareJEContainer(CourierDocument doc, X509Certificate2Collection rcptCerts)
        {
            // The XML is parsed back into a DOM so that sign elements can be appended to the root
            // after the field list.
            string xml = generateJEXml(doc);
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml(xml);
            var signs = doc.getSignatures(false, false);
            XmlNode rootNode = xmldoc.DocumentElement;

            // Each signature gets one sign element. Its timestamp is the moment of packing, not
            // the moment of signing.
            foreach (CourierSignature signature in signs)
            {
                // запись информации о подписанте
                XmlNode signNode = xmldoc.CreateElement("sign");
                rootNode.AppendChild(signNode);

                XmlNode timestmpNode = xmldoc.CreateElement("timestamp");
                signNode.AppendChild(timestmpNode);
                timestmpNode.AppendNode("date", DateTime.Now.ToString(DATE_FORMAT));
                // The time part follows the current culture's long time pattern, and the
                // milliseconds and offset text after it is literal.
                timestmpNode.AppendNode("time", DateTime.Now.ToLongTimeString() + ":000 +0400");
                signNode.AppendNode("signformat", "EGRULSign");
                //<signkey algorithm="GOST_3410_01_ASN" keyid="...">ФИО подписанта</signkey>
                XmlElement signKeyNode = signNode.AppendNode("signkey", signature.FIO);
                signKeyNode.setAttrValue("algorithm", GOST_3410_01_ASN);
                // The thumbprint is upper-cased, and the signer's FIO becomes the element text.
                signKeyNode.setAttrValue("keyid", signature.CertThumbprint.ToUpper());

                // запись самой подписи
                XmlElement signDataNode = signNode.AppendNode("signdata", BitConverter.ToString(signature.File).Replace("-", ""));
                signDataNode.setAttrValue("bin2ascii", "Hex");
            }

            byte[] body = xmldoc.getXmlByteArray(Encoding.UTF8, false, " ");
            // In dev mode, copies of the XML and of the zip are written to the temp folder for
            // inspection.
            if (GenericArmEngine.devMode)
                File.WriteAllBytes(GenericArmEngine.TempPath + "/" + doc.filename, body);

            var filesLst = new List<MemoryFile>()
            {
                new MemoryFile( doc.filename, body ),
            };
            // упаковка архива
            byte[] archive = ZipUtils.zipToMemory(filesLst, 9);
            if (GenericArmEngine.devMode)
                File.WriteAllBytes(GenericArmEngine.TempPath + "/" + Path.GetFileNameWithoutExtension(doc.filename) + ".zip", archive);

            // Only holders of the certificates in rcptCerts can decrypt the result, so the set of
            // recipients is decided entirely by the caller.
            byte[] result = CryptUtils.encrypt(archive, rcptCerts);
            return result;
        }

        /// <summary>
        /// Разобрать контейнер JE, извлечь из него вложения и подпись(и)
        /// </summary>
        /// <param name="document"></param>
        /// <param name="xmlCnt"></param>
        /// <returns></returns>
        public static XmlDocument parseCourierJEContainer(CourierDocument document, byte[] xmlCnt, bool withSignatures = true)
        {
            // This dev-mode dump goes to a relative "tmp/" folder rather than TempPath.
            if (GenericArmEngine.devMode)
                File.WriteAllBytes("tmp/" + document.filename, xmlCnt);

            XmlReaderSettings settings = new XmlReaderSettings();
            // With no resolver, external entities and DTDs are not fetched. Allowing DTD
            // processing lets XML that carries a DOCTYPE declaration load instead of failing.
            settings.XmlResolver = null;
            settings.ProhibitDtd = false; // это тег DOCTYPE
            XmlDocument xml = new XmlDocument();
            using (XmlReader xmlReader = XmlReader.Create(new MemoryStream(xmlCnt), settings))
            {
                xml.Load(xmlReader);
            }

            // Сохранение содержательной части документа для расследований
            byte[] signableData = generateJESignableData(xml);
            var fs = CourierEngine.Instance.Filestore;
            fs.writeFile(document.Id, Path.GetFileNameWithoutExtension(document.filename) + ".xml", signableData);

            // разбор полей и вложений
            var fieldList = xml.GetElementsByTagName("fieldlist")[0];
            var fields = fieldList.getSubnodesByTag("field");
            var docNode = document.getDocumentXmlNode();
            // Headers take the inner text of each field. This differs from getXmlDocFieldValue,
            // which prefers the value attribute.
            foreach(var fld in fields)
            {
                document.addXmlDocHeader(docNode, fld.getAttrValue("name"), fld.InnerText, false);
            }
            // Signatures are checked before attachments are added. A failed check throws before
            // attachments are attached and before the document XML is saved.
            if( withSignatures )
                extractSignatures(document, xml);

            extractAttachments(document, xml);

            // Saves the header node after all fields have been added to it.
            document.updateDocContentXML(docNode.OwnerDocument);

            return xml;
        }

        public static Dictionary<string, string> getDocFields(XmlDocument xml)
        {
            Dictionary<string, string> output = new Dictionary<string, string>();
            var fieldList = xml.GetElementsByTagName("fieldlist")[0];
            var fields = fieldList.getSubnodesByTag("field");
            foreach (var fld in fields)
            {
                // Dictionary.Add throws ArgumentException when two fields share a name.
                output.Add(fld.getAttrValue("name"), fld.InnerText);
            }
            return output;
        }

        private static void extractAttachments(CourierDocument document, XmlDocument xml)
        {
            XmlNodeList attachectNds = xml.GetElementsByTagName("attach");
            foreach (XmlNode attNd in attachectNds)
            {
                byte[] attContent = TextUtils.HexStringToByteArray(XmlUtil.getFirstSubnodeByTag(attNd, "attdata").InnerText);
                string attName = Guid.NewGuid().ToString();
                List<XmlNode> attFldNds = attNd.getSubnodesByTag("field");
                // The default type applies unless a Type field inside the attach element overrides
                // it. FileName and Type are handled as in generateJESignableData, with the last
                // match winning.
                string docType= "Вложение";
                foreach (XmlNode attFldNd in attFldNds)
                {
                    if (attFldNd.getAttrValue("name") == "FileName")
                        attName = attFldNd.InnerText;
                    else if (attFldNd.getAttrValue("name") == "Type")
                        docType = attFldNd.InnerText;
                }
                document.attachFile(attName, attContent, docType, true);
            }
        }

        /// <summary>
        /// Проверить и записать ЭП документа
        /// </summary>
        /// <param name="document"></param>
        /// <param name="xml"></param>
        private static void extractSignatures(CourierDocument document, XmlDocument xml)
        {
            // The bytes are rebuilt with generateJESignableData, the same method that defines what
            // a sender must sign. Each signature is then checked against them.
            byte[] body3 = generateJESignableData(xml);
            if (GenericArmEngine.devMode)
                File.WriteAllBytes(GenericArmEngine.TempPath + "/" + document.filename + ".content", body3);

            XmlNodeList signaturesNds = xml.GetElementsByTagName("sign");
            // Rights from all signers are combined with bitwise OR, so one signer with nonzero
            // rights is enough.
            int signRights = 0;
            foreach (XmlNode signNode in signaturesNds)
            {
                XmlNode signDataNode = XmlUtil.getFirstSubnodeByTag(signNode, "signdata");
                byte[] CADESSignData = TextUtils.HexStringToByteArray(signDataNode.InnerText);
                SignedCms msg;
                CryptUtils.checkSignature(body3, CADESSignData, out msg);
                // Only the first signer's certificate in each signature is looked up. It must be
                // registered for the document's sender, otherwise import stops with an exception.
                var cert = msg.SignerInfos[0].Certificate;
                var signerCert = document.sender.getCertificateByThumbprint(cert.Thumbprint);
                if (signerCert == null)
                    throw new Exception("Сертификат [" + cert.SubjectName.Name +"] с отпечатком " +cert.Thumbprint +" не зарегистрирован за абонентом-отправителем!");
                signRights |= signerCert.SignRights; 

                // записываем подпись
                var sign = new CourierSignature()
                {
                    DocId = document.Id,
                    File = CADESSignData,
                    FIO = signerCert.OwnerFIO,
                    Flags = signerCert.SignRights,
                    CertThumbprint = cert.Thumbprint
                };
                // A signature row is inserted as soon as it passes, before the final rights check
                // below.
                sign.insert();
            }

            // Zero occurs when there are no sign elements or when every registered signer has zero
            // SignRights.
            if (signRights == 0)
                throw new Exception("Полученный документ не имеет ЭП, либо у подписанта недостаточно полномочий!");
        }
    }
}
