/*
 * Shows Rosstat documents whose content is XML, using stylesheets chosen by document code. view
 * picks the stylesheet and, for some codes, rewrites the XML before rendering it with Saxon. For
 * confirmations it adds the package name; for codes 1_1 and 4_1 it adds attachment file names;
 * whenever rewriting is on it also adds signature information. Documents that are not XML, or
 * whose code has no stylesheet, fall back to the base viewer.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using MelveLin.engine;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.GUI;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.rosstat {
    [CourierDocPlugin]
    public class RSEditDocPlugin : DefaultEditDocPlugin {       
        protected override void init() {
            docType = RSDocPlugin.RS_TYPE_PREFIX;
        }
        /// <summary>
        /// Для документов со стилями применяем их показ в xml формате
        /// </summary>
        public override void view() {
            if (!isXmlContent()) {
                base.view();
                return;
            }
            String xslName = null;
			// ConvertTo1251 is read from settings with a default of false. Codes 4_1, 1_1 and 4_3
			// force it on.
			bool convertTo1251 = engine.getBoolSetting("RSParams", "ConvertTo1251", false);
            if (document.Code == "письмо") xslName = "opispismo.xsl";
            else if (document.Code == "2_1" || document.Code == "1_2" || document.Code == "4_2" || document.Code == "4_4" || document.Code == "2_3") xslName = "ansver.xsl";
            else if (document.Code == "4_1" || document.Code == "1_1") {
                xslName = "confirmation.xsl";
                convertTo1251 = true;
            } else if (document.Code == "5_1") {
                xslName = "errorDoc.xsl";
            } else if (document.Code == "4_3") {
                // For code 4_3 the stylesheet depends on the description: text containing
                // "Уведомление о приеме" selects protocolOk, anything else selects protocolError.
                if (document.description.Contains("Уведомление о приеме")) xslName = "protocolOk.xsl"; else xslName = "protocolError.xsl";
                convertTo1251 = true;
            } else if (document.Code == "транспортнаяКвитанция") xslName = "sos_transportreceipt.xsl";
            if (xslName != null) {
                byte[] cont = document.getFile();
                // The stylesheet is read from forms/rs under the application startup folder.
                byte[] xsl = File.ReadAllBytes(Application.StartupPath + "/forms/rs/" + xslName);
                if (convertTo1251) {
                    cont = amendXmlContent(cont, xslName);
                }
                // These rewrites apply only when the related original document exists and has
                // attachments.
                if (document.Code == "1_1" || document.Code == "4_1") {
                    CourierDocument parentDocument = CourierDocument.get<CourierDocument>("DOC_ID=@param1", document.relatedOriginalDocId);
                    if (parentDocument != null && parentDocument.hasAttachments) {
                        cont = pdoPismoExtraAttrGen(cont, parentDocument);
                    }
                }
                // In developer mode the final XML is also written to rsfile.xml in the temp
                // folder.
                if (GenericArmEngine.devMode) File.WriteAllBytes(GenericArmEngine.TempPath + "/rsfile.xml", cont);
                GenericArmGUI.getInstance().showWithSaxon(document, cont, xsl, false);
            } else base.view();
        }
        
        /// <summary>
        /// Проверяем передан ли xml контент
        /// </summary>
        private bool isXmlContent() {
            // A ".txt" file counts as XML only if its content parses. Any other file counts as XML
            // by the ".xml" extension alone, checked in lower case, so "A.XML" qualifies.
            string file = document.filename.ToLower();
            if (file.EndsWith(".txt")) {
                try {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(new MemoryStream(document.getDocContent()));
                    return true;
                } catch {
                    return false;
                }
            }
            return file.EndsWith(".xml");
        }

        private byte[] pdoPismoExtraAttrGen(byte[] bb, CourierDocument parentDocument) {
            XmlDocument xDoc = new XmlDocument();
            xDoc.Load(new MemoryStream(bb));
            CourierDocument doc = CourierDocument.get<CourierDocument>("DOC_ID=@param1", document.relatedOriginalDocId);
            // Each "документ" element gets "файл" set to its GUID. The parent's stored attachment
            // name, when not empty, then replaces it where the attachment GUID matches.
            foreach (XmlElement xEl in xDoc.GetElementsByTagName("документ")) {
                string docType = XmlUtil.getAttrValue(xEl, "типДокумента");
                // The type "приложениеПисьма" is renamed to "приложение" for display.
                if (docType == "приложениеПисьма") XmlUtil.setAttrValue(xEl, "типДокумента", "приложение");
                string guid = XmlUtil.getAttrValue(xEl, "идентификаторДокумента");
                XmlUtil.setAttrValue(xEl, "файл", guid); //Проклятые статистики такую фигню положили в межведомственный интерфейс. Ладно, пусть будет хоть такой :)
                //Далее модификация документов с учетом сохраненных атрибутов ранее
                foreach (CourierAttachment att in parentDocument.getAttachments()) {
                    if (att.GUID == guid) XmlUtil.setAttrValueIfNull(xEl, "файл", att.FileName);
                }
            }
            // The result is always saved in Windows-1251.
            bb = MelveLin.util.XmlUtil.saveIn1251(xDoc);
            return bb;
        }

        protected byte[] amendXmlContent(byte[] bb, string xslName) {
            XmlDocument doc = new XmlDocument();
            doc.Load(new MemoryStream(bb));
            // For confirmation.xsl, an имяПакета element is appended to the first
            // подтверждениеОператора. It holds the MailAttachmentName header of the document in
            // relatedDocId, or a placeholder when that document is not found.
            if (xslName == "confirmation.xsl") {
                XmlNode pdoConfirm = doc.GetElementsByTagName("подтверждениеОператора")[0];
                XmlNode import = doc.CreateElement("имяПакета");
                CourierDocument original = CourierDocument.get<CourierDocument>("DOC_ID=@param1", document.relatedDocId);
                if (original != null) {
                    import.InnerText = original.getXmlDocHeader(original.getDocumentXmlNode(), "MailAttachmentName");
                } else {
                    import.InnerText = "[Не удалось найти исходный пакет]";
                }
                pdoConfirm.AppendChild(import);
            }
            // Signature information is added for every stylesheet that reaches this method.
            addSignaturesInfoToXml(doc, document.getSignatures(false, false));
            MemoryStream ms = new MemoryStream();
            doc.Save(ms);
            bb = ms.ToArray();
            return bb;
        }
    }
}
