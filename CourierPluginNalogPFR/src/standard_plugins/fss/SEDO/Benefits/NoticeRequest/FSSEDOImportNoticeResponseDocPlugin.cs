/*
 * Imports a reply to a request for clarified information (message type 33). After the base import,
 * fields from the loaded body become headers, and the reply is linked to the request whose GUID or
 * Uuid header equals the root responseOn attribute. When that request is found, the reply joins
 * the request's group and the request is marked ACCEPTED with a history entry.
 */
using System.Xml;
using Courier.NET.DB;
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;
using MelveLin;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.NoticeRequest
{
    /// <summary>Импорт ответа СФР на запрос уточненных сведений (msgType 33).</summary>
    [CourierDocPlugin]
    public class FSSEDOImportNoticeResponseDocPlugin : ImportFSSEDODocPlugin
    {
        protected override void init()
        {
            base.init();
            docType = "ФССЭДО";
            code = "ОтветНаУточнСвед";
            messageType = "33";
        }

        /// <summary>
        /// Every file name passes; validation is left to FSSEDOCheckNoticeResponseDocPlugin.
        /// </summary>
        protected override bool customCheck(string filename) { return true; }
        protected override DefaultCheckDocPlugin getCheckPlugin() { return new FSSEDOCheckNoticeResponseDocPlugin(); }
        public override string getFileDialogFilter() { return FSSEDOReference.getSubjectFSS(messageType) + "|noticeResponse*.xml|Все XML-файлы|*.xml"; }

        protected override void addExtraHeaders(XmlDocument xml)
        {
            base.addExtraHeaders(xml);
            // Values are read from loadedXml, the loaded message body, while headers go into the
            // document node of xml.
            var body = loadedXml;
            var docNode = document.getDocumentXmlNode(xml);
            var root = body.DocumentElement;
            var insuredInfo = body.SelectSingleNode("//*[local-name()='insuredInfo']");
            var insurerInfo = body.SelectSingleNode("//*[local-name()='insurerInfo']");
            // responseOn is stored as a header and is also used below as the UUID of the request
            // being answered.
            var responseOn = FSSEDOVnimUtil.Attr(root, "responseOn");

            FSSEDOVnimUtil.AddHeader(document, docNode, "responseOn", responseOn);
            FSSEDOVnimUtil.AddHeader(document, docNode, "НомерЗапроса", FSSEDOVnimUtil.Value(body, "//*[local-name()='noticeNumber']"));
            FSSEDOVnimUtil.AddHeader(document, docNode, "СНИЛС", FSSEDOVnimUtil.Value(insuredInfo, "*[local-name()='snils']"));
            FSSEDOVnimUtil.AddHeader(document, docNode, "РегНомерСФР", FSSEDOVnimUtil.Value(insurerInfo, "*[local-name()='regNumSFR']"));
            FSSEDOVnimUtil.AddHeader(document, docNode, "Решение", getNoticeResponseKind(body));
            FSSEDOVnimUtil.AddHeader(document, docNode, "СпособПолучения", FSSEDOVnimUtil.Value(body, "//*[local-name()='receivePayment']"));
            FSSEDOVnimUtil.AddHeader(document, docNode, "Примечание", FSSEDOVnimUtil.Value(body, "//*[local-name()='note']"));

            // A blank responseOn makes FindOriginalByUuid return null, so no link is made.
            var original = FSSEDOVnimUtil.FindOriginalByUuid(engine.LocalOrganization.Id, document.Id, responseOn);
            if (original != null)
            {
                RennefenLogger.info("Нашли исходный запрос уточненных сведений: " + original.filename);
                // Both related ids point at the request, and the reply is saved before it joins
                // the request's group.
                document.relatedDocId = document.relatedOriginalDocId = original.Id;
                document.update();
                document.setDocGroup(original.groupId);
                original.updateDocExtState("ACCEPTED");
                original.addDocHistoryItem("INFO", "IMPORT", "Импортирован ответ на запрос уточненных сведений", document.Id);
            }
        }

        /// <summary>
        /// The first child of informationResponse found in this order decides the text. With none
        /// of them present, the result is empty and AddHeader skips the Решение header.
        /// </summary>
        private string getNoticeResponseKind(XmlDocument xmlBody)
        {
            if (xmlBody.SelectSingleNode("//*[local-name()='informationResponse']/*[local-name()='information']") != null) return "Сведения предоставлены";
            if (xmlBody.SelectSingleNode("//*[local-name()='informationResponse']/*[local-name()='noInformation']") != null) return "Сведения отсутствуют";
            if (xmlBody.SelectSingleNode("//*[local-name()='informationResponse']/*[local-name()='refusal']") != null) return "Отказ";
            if (xmlBody.SelectSingleNode("//*[local-name()='informationResponse']/*[local-name()='responseWillBeSentNewDoc']") != null) return "Ответ будет направлен новым документом";
            return "";
        }
    }
}
