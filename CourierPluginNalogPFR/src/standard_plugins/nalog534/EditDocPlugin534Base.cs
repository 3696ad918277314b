/*
 * Chooses how to display a NALOG534 document or attachment, based on the file extension and, for
 * XML, on the parsed header. For an XML document, signature data is either merged into the content
 * or requested from the user as text for the HTML view. If the header parses and has both КНД and
 * version, the document goes to the MNS viewer. Otherwise control falls through to an XSL template
 * found by the document's stored "КНД" header. Files that are neither XML nor .txt open in the
 * shell, and .txt files go straight to the template path.
 */
using System;
using System.Collections.Generic;
using Courier.NET.engine;
using Courier.NET.VisualComponents;
using Courier.NET.DB;
using Courier.NET;
using System.IO;
using System.Xml;
using MelveLin.mns;
using MelveLin.util;
using CourierPluginNalogPFR.standard_plugins.nalog;
using MelveLin.GUI;
using System.Windows.Forms;

namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
    /// <summary>
    /// Плагин, отвечающий за создание документов ФОРМАТ/НАЛОГ534
    /// </summary>

    [CourierDocPlugin]
    public class EditDocPlugin534Base : EditNalogDocPlugin
    {
        #region Переопределение методов базового класса

        protected override void init()
        {
            // Document type this plugin is registered for.
            docType = "NALOG534IN";
        }

        public override void view()
        {
            // The upper-cased name is used for the .XML test and the lower-cased extension for the
            // .txt test, so both checks ignore letter case.
            string docfile = document.filename.ToUpper();
            string fileExtension = Path.GetExtension(document.filename.ToLower());
            if (docfile.EndsWith(".XML"))
            {
                byte[] content = document.getFile();
                string dsigText = "";
                // The two branches are exclusive: when signatures are merged into the bytes,
                // dsigText stays empty, and otherwise the XML is left unchanged and the signature
                // text travels separately.
                if (IsAddingSignaturesToViewNeeded)
                {
                    //добавляем подписи
                    content = addSignaturesInfo(content, document.getSignatures(true, false));
                }
                else
                {
                    //вычленяем и запрашиваем у пользователя подписи, возвращаем текстовое представление подписей для добавление в HTML
                    dsigText = askAndAppendSignDataToHtml();
                }
                // The empty catch means any parse or viewer failure silently falls through to the
                // template-based view below.
                try
                {
                    MNSXmlFileHeaderInfo hi = new MNSXmlFileHeaderInfo("XDesc");
                    hi.parse(document.filename, content );
                    // Only KND 1151006 gets a Подписант element added, so its view can show the
                    // signer's name.
                    if (hi.KND == "1151006")
                        content = addSignerFIOTagToXML(content);
                    // Both KND and Version are needed for the MNS viewer; a header missing either
                    // one also falls through to the template path.
                    if (!string.IsNullOrEmpty(hi.KND) && !string.IsNullOrEmpty(hi.Version))
                    {
                        // The signer header is set only when the document has a signature.
                        List<CourierSignature> signs = document.getSignatures(false, false);
                        if (signs != null && signs.Count > 0)
                            document.setHeader("signerFIO", signs[0].FIO);
                        MNSFileViewerUtil.viewXMLMNSFile(document.filename, content, true, dsigText);
                        return;
                    }
                }
                catch { }
            }
            else if (fileExtension != ".txt")
            {
                CourierEngine.viewInShell(document);
                return;
            }

            // The template path depends on a stored "КНД" header row; without one, the base class
            // view is used.
            CourierDocHeaders header = CourierDocHeaders.get<CourierDocHeaders>("HEADER_DOC_ID=@param1 and HEADER_NAME=@param2", document.Id, "КНД");
            if (header == null)
            {
                base.view();
                return;
            }

            byte[] content1 = document.getFile();

            // Templates are matched by a file-name prefix equal to the KND value, so KND "1151006"
            // matches files such as "1151006.xsl" or "1151006_x.saxon"; the first entry returned
            // is used.
            string[] ssfiles = Directory.GetFiles(engine.XslTemplatesPath, header.headerValue + "*", SearchOption.TopDirectoryOnly);
            if (ssfiles.Length == 0)
            {
                engine.getGUI().showErrorMessage("Не найден шаблон просмотра для документа " + document.filename + ", КНД - " + header.headerValue);
                return;
            }
            // MNSFileViewerUtil.viewFile gets the first chance, and the template is applied only
            // when it returns false.
            if (MNSFileViewerUtil.viewFile(document.filename, content1, true))
                return;

            byte[] ss = File.ReadAllBytes(ssfiles[0]);
            // A template whose name ends in ".saxon" is flagged so showWithSaxon treats it
            // differently from a plain one.
            engine.getGUI().showWithSaxon(document, content1, ss, ssfiles[0].EndsWith(".saxon"));
        }

        public override void viewAttachment(CourierAttachment attachment, string parameter)
        {
            if (attachment.FileName.ToLower().EndsWith(".xml"))
            {
                // Both description attachment types go to the base viewer, and every base call
                // passes an empty string instead of the given parameter.
                if (attachment.attDocType == "описание" || attachment.attDocType == "описаниеОшибочногоПакета")
                {
                    base.viewAttachment(attachment, "");
                }
                else
                {
                    byte[] content = getAttContentWithExtraInfo(attachment);
                    MNSFileViewerUtil.viewXMLMNSFile(attachment.FileName, content, true);
                }
            }
            else
                base.viewAttachment(attachment, "");
        }

        /// <summary>
        /// Returns the input bytes unchanged when there is no signature or when a Подписант element
        /// already exists anywhere in the tree. Otherwise it appends one under the root with ФИО
        /// from the first signature and reserialises with Encoding.Default, so the output encoding
        /// can differ from the input. Setting XmlResolver to null keeps Load from fetching external
        /// resources.
        /// </summary>
        protected virtual byte[] addSignerFIOTagToXML(byte[] docContent)
        {
            List<CourierSignature> signs = document.getSignatures(false, false);
            if (signs == null || signs.Count == 0)
                return docContent;
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(new MemoryStream(docContent));
            XmlNodeList lst = doc.GetElementsByTagName("Подписант");
            if (lst == null || lst.Count == 0)
            {
                XmlElement el = XmlUtil.AppendNode(doc.DocumentElement, "Подписант");
                XmlUtil.setAttrValue(el, "ФИО", signs[0].FIO);
                return System.Text.Encoding.Default.GetBytes(doc.OuterXml);
            }
            return docContent;
        }

        public override bool isAddingSignaturesInfoToXmlAvailable(string attName)
        {
            string fn = attName.ToUpper();
            if (!fn.EndsWith(".XML"))
                return false;
            // Comma-separated prefixes come from the NOFormat/AddSignInfoToPrintFormPrefixes
            // setting, with KV_IUZAPR as the default. For example, "kv_iuzapr_1.xml" becomes
            // "KV_IUZAPR_1.XML" and matches. Entries are not trimmed, so a prefix written after ",
            // " keeps its leading space, and an empty entry matches every XML name.
            string[] doctypes = CourierEngine.Instance.getSetting("NOFormat", "AddSignInfoToPrintFormPrefixes", "KV_IUZAPR").ToUpper().Split(new char[] { ',' });
            foreach (string dt in doctypes)
            {
                if (fn.StartsWith(dt))
                    return true;
            }
            return false;
        }
        #endregion Переопределение методов базового класса

    }
}
