/*
 * Reads a request XML file into the inherited fields and an optional in-memory attachment.
 * Elements are matched by local name in any namespace, and parsing stops with an exception when no
 * statementPovedRequest element exists anywhere in the file.
 */
using System;
using System.Xml;
using MelveLin.util;
using CourierPluginNalogPFR.standard_plugins.fss.OKVED;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.OKVED {
    public class FSSEDOOKVEDRequestParser: FSSOKVEDRequestParser {
        public MemoryFile Attachment { get; private set; }

        public override void parse(string filename) {
            XmlDocument dom = new XmlDocument();
            // A null resolver stops Load from fetching external DTDs or entities.
            dom.XmlResolver = null;
            dom.Load(filename);
            XmlNodeList statements = dom.GetElementsByTagName("statementPovedRequest", "*");
            if (statements.Count == 0)
                throw new Exception("Не обнаружен главный тэг statementPovedRequest");
            RegNum = XmlUtil.getNodeInnerText(dom, "regNumFund", "*");
            INN = XmlUtil.getNodeInnerText(dom, "inn", "*");
            Year = XmlUtil.getNodeInnerText(dom, "year", "*");
            OKVED = XmlUtil.getNodeInnerText(dom, "codeOKVED2", "*");
            // Attachment stays null when note or noteFile is absent.
            XmlNode note = XmlUtil.getFirstSubnodeByTagLocalName(dom.DocumentElement, "note");
            if (note != null) {
                XmlNode noteFile = XmlUtil.getFirstSubnodeByTagLocalName(note, "noteFile");
                if (noteFile != null) {
                    XmlNode name = XmlUtil.getFirstSubnodeByTagLocalName(noteFile, "name");
                    XmlNode ext = XmlUtil.getFirstSubnodeByTagLocalName(noteFile, "ext");
                    // Name and ext are joined with a dot, so "act" and "pdf" give "act.pdf";
                    // content is Base64-decoded, and malformed Base64 throws FormatException.
                    Attachment = new MemoryFile(name.InnerText+"."+ext.InnerText, Convert.FromBase64String(XmlUtil.getFirstSubnodeByTagLocalName(noteFile, "content").InnerText));
                }
            }
        }
    }
}
