/*
 * Imports FSS message type 701, an answer carrying judicial restriction information, and links it
 * to the request it answers. init sets the code and the message type, and the file-dialog filter
 * uses that message type for its caption; getCheckPlugin supplies the matching check plugin.
 * addExtraHeaders rereads the imported file and copies the full name, INN and responseOn into the
 * document headers. It then looks up the earlier incoming request whose Uuid header equals
 * responseOn.
 */
using MelveLin.util;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.VisualComponents;
using System.Xml;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.IIS
{
    [Courier.NET.engine.CourierDocPlugin]
    public class FSSEDOImportJudicialRestrictionResponseDocPlugin : ImportFSSEDODocPlugin
    {
        protected override void init()
        {
            base.init();

            code = "ИнфОСудОгр";
            messageType = "701";
        }

        protected override DefaultCheckDocPlugin getCheckPlugin()
        {
            return new FSSEDOCheckJudicialRestrictionResponseDocPlugin();
        }

        public override string getFileDialogFilter()
        {
            return FSSEDOReference.getSubjectFSS(messageType) + "|restrictionResponse_*.xml|Все XML-файлы|*.xml";
        }

        protected override void addExtraHeaders(XmlDocument xml)
        {
            base.addExtraHeaders(xml);
            XmlNode docNode = document.getDocumentXmlNode(xml);

            XmlDocument originalXml = new XmlDocument();
            originalXml.Load(originalFileName);

            // Only the first restrictionResponse element, in any namespace, is read.
            XmlNode restrictionResponse = originalXml.GetElementsByTagName("restrictionResponse", "*")[0];

            fio = FSSEDOUtil.getFIO(restrictionResponse);
            if (!string.IsNullOrEmpty(fio))
                document.addXmlDocHeader(docNode, "ФИО", fio);

            addXmlDocHeaderFromIncomingTag(originalXml, docNode, "inn", "*", "", "ИНН");

            XmlNode responseOn = XmlUtil.getFirstSubnodeByTagLocalName(restrictionResponse, "responseOn");
            document.addXmlDocHeader(docNode, "responseOn", responseOn.InnerText);

            // The lookup covers only incoming documents received by the local organization. When
            // none matches, the headers are still kept, but no link or state change is made.
            CourierDocument origReqDoc = AGenericDBRecord.get<CourierDocument>(
                "DOC_RECIPIENT_ABN_ID=@param1 AND DOC_INCOMING=1 AND DOC_ID IN (SELECT HEADER_DOC_ID FROM DOC_HEADERS WHERE HEADER_NAME='Uuid' AND HEADER_VALUE=@param2)",
                new object[]
                {
                    engine.LocalOrganization.Id,
                    responseOn.InnerText
                });

            if (origReqDoc != null)
            {
                RennefenLogger.info("Нашли исходный запрос в КО информации о судебном ограничении: " +
                                  origReqDoc.filename);
                // Both related ids point at the request. update stores them before the request is
                // marked ACCEPTED and gets a history entry carrying this document's id.
                document.relatedDocId = document.relatedOriginalDocId = origReqDoc.Id;
                document.update();
                origReqDoc.updateDocExtState("ACCEPTED");
                origReqDoc.addDocHistoryItem("INFO", "IMPORT",
                    "Импортирован ответ с информацией о судебном ограничении", document.Id);
            }
        }

        protected override string[] getFoldersNamesForHotCount()
        {
            RennefenLogger.info("Возвращаем папки для счетчиков после импорта фсс 701, включающие INCOMING_IIS_PENDING");
            return new[] { "DRAFT", "DRAFT_ALL", "INCOMING_IIS_PENDING" };
        }
    }
}
