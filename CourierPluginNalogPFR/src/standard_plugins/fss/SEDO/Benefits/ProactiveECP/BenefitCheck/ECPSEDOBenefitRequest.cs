/*
 * Handles the proactive benefit-check exchange. This covers incoming 10010 requests, import, check
 * and display of the ОтветНаПровВыплатЕЦП response (10110), and the 10510 result. An incoming
 * 10010 request gets benefit headers. If it names a 10910 life-event notification, both documents'
 * XML gets cross-links carrying each other's Id and key headers. Importing a response finds the
 * request it answers by UUID, joins that request's group and moves the request's state to REJECTED
 * or ACCEPTED_WITH_CORR with a history entry. The 10510 result writes status headers and hands the
 * outcome to ECPSEDOResultProcessor.
 */
using MelveLin.util;

using Courier.NET.DB;
using Courier.NET.engine;

using System;
using System.Xml;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.ProactiveECP.BenefitCheck
{
    /// <summary>
    /// ДокПлагина отображения запроса 10010
    /// </summary>
    [CourierDocPluginAttribute]
    public class ECPSEDOBenefitRequestDocPlugin : FSSEDODocPlugin
    {
        protected override void init()
        {
            base.init();
            this.code = "10010";
        }
    }

    /// <summary>
    /// ДокПлагина импорта ответа на запрос ОтветНаПровВыплатЕЦП (10110)
    /// </summary>
    [CourierDocPluginAttribute]
    public class ECPSEDOImportBenefitResponseDocPlugin : ECPSEDOImportProactiveDocPlugin
    {
        protected override string DocumentCode { get { return "ОтветНаПровВыплатЕЦП"; } }
        protected override string MessageCode { get { return "10110"; } }
        protected override string FilePattern { get { return "benefitResponse*.xml"; } }
        protected override DefaultCheckDocPlugin CreateCheckPlugin()
        {
            return new ECPSEDOCheckBenefitResponseDocPlugin();
        }

        /// <summary>
        /// The base headers are added first. If the response carries no answered-request UUID, or
        /// no document has that UUID, the method returns and the response stays unlinked.
        /// </summary>
        protected override void addExtraHeaders(XmlDocument xml)
        {
            base.addExtraHeaders(xml);
            string uuid = ECPSEDOVnimParser.GetResponseOn(loadedXml);
            if (string.IsNullOrWhiteSpace(uuid))
            {
                return;
            }

            CourierDocument original = FSSEDOVnimUtil.FindOriginalByUuid(engine.LocalOrganization.Id, document.Id, uuid);
            if (original == null)
            {
                return;
            }

            RennefenLogger.info("Найден исходный запрос недостающих сведений: " + original.filename);
            // relatedDocId points at the request itself, while relatedOriginalDocId inherits the
            // request's own original. For example, a request with Id 7 and relatedOriginalDocId 3
            // gives the response 7 and 3. A request with no original gives 7 and 7.
            document.relatedDocId = Convert.ToInt32(original.Id);
            document.relatedOriginalDocId = original.relatedOriginalDocId ?? original.Id;
            document.setDocGroup(original.groupId);
            // The response's link and group are saved before the request's state and history are
            // changed.
            document.update();
            // Any element with local name refusal, at any depth and in any namespace, counts as a
            // refusal. The history entry stores this response's Id.
            bool refusal = loadedXml.SelectSingleNode("//*[local-name()='refusal']") != null;
            original.updateDocExtState(refusal ? "REJECTED" : "ACCEPTED_WITH_CORR");
            original.addDocHistoryItem("INFO", "IMPORT", refusal ? "Импортирован отказ на запрос недостающих сведений" : "Импортирован ответ на запрос недостающих сведений", document.Id);
        }
    }

    /// <summary>
    /// ДокПлагина проверки формата ответа на запрос ОтветНаПровВыплатЕЦП
    /// </summary>
    [CourierDocPluginAttribute]
    public class ECPSEDOCheckBenefitResponseDocPlugin : ECPSEDOCheckProactiveDocPlugin
    {
        protected override string DocumentCode { get { return "ОтветНаПровВыплатЕЦП"; } }
    }

    /// <summary>
    /// ДокПлагина отображения ответа на запрос ОтветНаПровВыплатЕЦП
    /// </summary>
    [CourierDocPluginAttribute]
    public class ECPSEDOBenefitResponseDocPlugin : FSSEDODocPlugin
    {
        protected override void init()
        {
            base.init();
            this.code = "ОтветНаПровВыплатЕЦП";
        }
    }

    [CourierDocPluginAttribute]
    public class ECPSEDOExchangeBenefitRequestPlugin : FSSEDOIncomingDocExchangePlugin
    {
        protected override void init()
        {
            base.init();
            code = "10010";
        }

        /// <summary>
        /// The state is set to "UNREAD PENDING" only when base processing succeeds. A false result
        /// is passed on unchanged.
        /// </summary>
        public override bool processIncoming(byte[] content)
        {
            bool result = base.processIncoming(content);
            if (result)
            {
                document.updateDocExtState("UNREAD PENDING");
            }
            return result;
        }

        /// <summary>
        /// Benefit headers are written into docNode before the cross-links, because
        /// AddBenefitRequestReference copies headers from that node. The request's XML is saved
        /// last.
        /// </summary>
        protected override void processMessageXml(XmlDocument xmlBody)
        {
            XmlNode docNode = document.getDocumentXmlNode();
            ECPSEDOVnimParser.AddBenefitHeaders(document, xmlBody, docNode, true);
            AddLifeEventPreviewLinks(xmlBody, docNode);
            document.updateDocContentXML(docNode.OwnerDocument);
        }

        /// <summary>
        /// Returns early when there is no 10910 UUID or no matching document. Any exception from
        /// the lookup, linking or saving is only logged as a warning, so the incoming request is
        /// still processed and saved by the caller.
        /// </summary>
        private void AddLifeEventPreviewLinks(XmlDocument xmlBody, XmlNode benefitRequestDocNode)
        {
            string notificationUuid10910 = ECPSEDOVnimParser.GetMessageUuid10910(xmlBody);
            if (string.IsNullOrWhiteSpace(notificationUuid10910))
            {
                return;
            }

            try
            {
                CourierDocument lifeEvent = FSSEDOVnimUtil.FindOriginalByUuid(engine.LocalOrganization.Id, document.Id, notificationUuid10910);
                if (lifeEvent == null)
                {
                    return;
                }

                XmlNode lifeEventDocNode = lifeEvent.getDocumentXmlNode();
                AddLifeEventReference(benefitRequestDocNode, lifeEvent, lifeEventDocNode);
                AddBenefitRequestReference(lifeEventDocNode, benefitRequestDocNode);
                lifeEvent.updateDocContentXML(lifeEventDocNode.OwnerDocument);
            }
            catch (Exception e)
            {
                RennefenLogger.warn("Не удалось подготовить переход между сообщением об инициировании выплаты и запросом недостающих сведений: " + e.Message);
            }
        }

        /// <summary>
        /// An existing Связь10910 child is reused, so processing the request again overwrites its
        /// attributes instead of adding a second link.
        /// </summary>
        private static void AddLifeEventReference(XmlNode benefitRequestDocNode, CourierDocument lifeEvent, XmlNode lifeEventDocNode)
        {
            XmlNode linkNode = benefitRequestDocNode.SelectSingleNode("*[local-name()='Связь10910']") ?? XmlUtil.AppendNode(benefitRequestDocNode, "Связь10910", null);
            SetAttribute(linkNode, "ИдДок", Convert.ToString(lifeEvent.Id));
            SetAttribute(linkNode, "ДатаСообщения", GetHeader(lifeEvent, lifeEventDocNode, "ДатаСообщения"));
            SetAttribute(linkNode, "ФИО", GetHeader(lifeEvent, lifeEventDocNode, "ФИО"));
            SetAttribute(linkNode, "СНИЛС", GetHeader(lifeEvent, lifeEventDocNode, "СНИЛС"));
            SetAttribute(linkNode, "ВидПособия", GetHeader(lifeEvent, lifeEventDocNode, "ВидПособия"));
        }

        /// <summary>
        /// A life event can hold links to several requests under Связи10010. The Запрос whose ИдДок
        /// equals this document's Id as a string is updated in place, otherwise a new one is
        /// appended. For example, document Id 42 rewrites the entry with ИдДок "42".
        /// </summary>
        private void AddBenefitRequestReference(XmlNode lifeEventDocNode, XmlNode benefitRequestDocNode)
        {
            XmlNode refsNode = lifeEventDocNode.SelectSingleNode("*[local-name()='Связи10010']") ?? XmlUtil.AppendNode(lifeEventDocNode, "Связи10010", null);
            string id = Convert.ToString(document.Id);

            XmlNode refNode = null;
            foreach (XmlNode node in refsNode.SelectNodes("*[local-name()='Запрос']"))
            {
                if (FSSEDOVnimUtil.Attr(node, "ИдДок") == id)
                {
                    refNode = node;
                    break;
                }
            }

            if (refNode == null)
            {
                refNode = XmlUtil.AppendNode(refsNode, "Запрос", null);
            }

            SetAttribute(refNode, "ИдДок", id);
            SetAttribute(refNode, "НомерПроц", GetHeader(document, benefitRequestDocNode, "НомерПроц"));
            SetAttribute(refNode, "ДатаСообщения", GetHeader(document, benefitRequestDocNode, "ДатаСообщения"));
            SetAttribute(refNode, "СрокОтвета", GetHeader(document, benefitRequestDocNode, "СрокОтвета"));
            SetAttribute(refNode, "ФИО", GetHeader(document, benefitRequestDocNode, "ФИО"));
            SetAttribute(refNode, "СНИЛС", GetHeader(document, benefitRequestDocNode, "СНИЛС"));
            SetAttribute(refNode, "ВидПособия", GetHeader(document, benefitRequestDocNode, "ВидПособия"));
        }

        /// <summary>
        /// A missing header becomes an empty string, and surrounding whitespace is removed.
        /// </summary>
        private static string GetHeader(CourierDocument relatedDocument, XmlNode docNode, string name)
        {
            return (relatedDocument.getXmlDocHeader(docNode, name) ?? "").Trim();
        }

        /// <summary>
        /// Null is turned into an empty string so that the attribute is written in every case.
        /// </summary>
        private static void SetAttribute(XmlNode node, string name, string value)
        {
            XmlUtil.setAttrValue(node, name, value ?? "");
        }
    }

    [CourierDocPluginAttribute]
    public class ECPSEDOExchangeBenefitResponseResultPlugin : FSSEDOIncomingDocExchangePlugin
    {
        protected override void init()
        {
            base.init();
            code = "10510";
            originalDocNeeded = true;
        }

        /// <summary>
        /// Status headers are saved into the result document before ECPSEDOResultProcessor applies
        /// the outcome to the original request with the given message.
        /// </summary>
        protected override void processMessageXml(XmlDocument xmlBody)
        {
            XmlNode docNode = document.getDocumentXmlNode();
            ECPSEDOVnimParser.AddStatusHeaders(document, xmlBody, docNode);
            document.updateDocContentXML(docNode.OwnerDocument);
            ECPSEDOResultProcessor.Apply(document, originalDocument, xmlBody, "Ответ на запрос недостающих сведений успешно обработан СФР");
        }
    }
}
