/*
 * Imports a benefit-check answer file with message type "101" as a document, using a dedicated
 * check plugin and accepting any file name. It adds benefit info and responseOn headers, then
 * links the document to the incoming request whose Uuid header equals responseOn.
 */
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using System.Xml;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.BenefitCheck
{
    [CourierDocPlugin]
    public class FSSEDOImportBenefitApproveAnswerPlugin : ImportFSSEDODocPlugin {

        protected override void init() {
            base.init();

            docType = "ФССЭДО";

            code = "ОтветНаПровВыплат";
            messageType = "101";
        }

        protected override bool customCheck(string filename) {
            return true;
        }

        protected override DefaultCheckDocPlugin getCheckPlugin() {
            return new FSSEDOCheckBenefitApproveAnswerPlugin();
        }

        public override string getFileDialogFilter() {
            string currentLoginOrgCode = engine.LocalOrganization.code;
            // The filter pairs the FSS subject label for this message type with
            // approveSocialAssist_*.xml files, plus an all-XML fallback.
            return FSSEDOReference.getSubjectFSS(messageType) + "|approveSocialAssist_*.xml|Все XML-файлы|*.xml";
        }

        protected override void addExtraHeaders(XmlDocument xml) {
            base.addExtraHeaders(xml);

            XmlNode docRoot = document.getDocumentXmlNode(xml);

            XmlDocument op = new XmlDocument();
            // The source file is reloaded from disk, separately from the xml argument, so its own
            // elements can be read.
            op.Load(originalFileName);

            FSSEDOBenefitApproveRequestDocPlugin.addBenefitInfoHeaders(op, document, docRoot);

            // The namespace wildcard matches the element in any namespace, and only the first
            // match is used.
            XmlNode approveSocialAssist =
                op.GetElementsByTagName("approveSocialAssist", "*")[0];

            string responseOn = XmlUtil.getAttrValue(approveSocialAssist, "responseOn");
            document.addXmlDocHeader(docRoot, "responseOn", responseOn, true);

            // The request must be incoming, addressed to the local organization, and carry a Uuid
            // header equal to responseOn.
            CourierDocument parent =
                CourierDocument.get<CourierDocument>("DOC_RECIPIENT_ABN_ID=@param1 AND DOC_INCOMING=1 AND " +
                "DOC_ID IN (SELECT HEADER_DOC_ID FROM DOC_HEADERS WHERE HEADER_NAME='Uuid' AND HEADER_VALUE=@param2)",
                    new object[] { engine.LocalOrganization.Id, responseOn});

            if (parent != null) {
                RennefenLogger.info("Нашли исходный запрос на подтверждение: " + parent.filename);

                // Both related ids point at the request and update() saves them; with no match the
                // answer stays unlinked.
                document.relatedDocId = document.relatedOriginalDocId = parent.Id;
                document.update();

                parent.addDocHistoryItem("INFO", "IMPORT", "Импортирован ответ для подтверждения согласия на соцподдержку", document.Id);
            }
        }
    }
}
