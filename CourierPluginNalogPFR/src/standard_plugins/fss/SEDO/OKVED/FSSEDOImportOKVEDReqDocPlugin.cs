/*
 * Adapts the inherited OKVED request import: init overrides document and message type, customCheck
 * parses the file with the SEDO parser into fp, and afterDocumentInserted later reads that
 * parser's attachment, so customCheck must run first.
 */
using System;
using System.Xml;
using MelveLin.util;
using CourierPluginNalogPFR.standard_plugins.fss.OKVED;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.OKVED {
    public class FSSEDOImportOKVEDReqDocPlugin : ImportOKVEDReqDocPlugin {

        protected override void init() {
            // base.init runs first so the assignments below replace whatever it sets.
            base.init();
            docType = "ФССЭДО";
            messageType = "15";
        }

        public override Type getFileParsingFilterType() {
            return new FSSEDOOKVEDReqParsingPlugin().GetType();
        }

        protected override void addExtraHeaders(XmlDocument xml) {
            base.addExtraHeaders(xml);
            document.addXmlDocHeader(document.getDocumentXmlNode(xml), "InteractionType", "2", true);
            document.addXmlDocHeader(document.getDocumentXmlNode(xml), "MessageType", "15", true);
        }

        protected override bool customCheck(string filename) {
            fp = new FSSEDOOKVEDRequestParser();
            fp.parse(filename);
            // Parse failures surface as exceptions, so a finished parse always reports true.
            return true;
        }

        protected override DefaultCheckDocPlugin getCheckPlugin() {
            return new FSSEDOCheckOKVEDReqDocPlugin();
        }

        protected override void afterDocumentInserted() {
            base.afterDocumentInserted();
            //Прикрепляем вложение
            MemoryFile Attachment = (fp as FSSEDOOKVEDRequestParser)?.Attachment;
            if (Attachment != null) {
                document.attachFile(Attachment.FileName, Attachment.Content, "Вложение", true);
            }
        }
    }

}
