/*
 * Handles the proactive salary request ЗапросОЗарПлатеЕЦП. It covers file import (32010) with its
 * format check, display, incoming 32210 messages and 32110 responses. Import and both exchange
 * plugins fill salary headers through ECPSEDOVnimParser.AddSalaryHeaders. The exchange plugins
 * then save the document XML. The 32110 plugin needs the original document, adds status headers as
 * well, and passes the outcome to ECPSEDOResultProcessor after saving.
 */
using MelveLin.util;

using Courier.NET.DB;
using Courier.NET.engine;

using System.Xml;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.ProactiveECP.InsuredPersonSalary
{
    /// <summary>
    /// ДокПлагина проверки формата запроса о заработке ЗапросОЗарПлатеЕЦП
    /// </summary>
    [CourierDocPluginAttribute]
    public class ECPSEDOCheckSalaryRequestDocPlugin : ECPSEDOCheckProactiveDocPlugin
    {
        protected override string DocumentCode { get { return "ЗапросОЗарПлатеЕЦП"; } }
    }
    
    /// <summary>
    /// ДокПлагина импорта запроса о заработке ЗапросОЗарПлатеЕЦП (32010)
    /// </summary>
    [CourierDocPluginAttribute]
    public class ECPSEDOImportSalaryRequestDocPlugin : ECPSEDOImportProactiveDocPlugin
    {
        protected override string DocumentCode { get { return "ЗапросОЗарПлатеЕЦП"; } }
        protected override string MessageCode { get { return "32010"; } }
        protected override string FilePattern { get { return "insuredPersonSalaryRequest*.xml"; } }
        protected override DefaultCheckDocPlugin CreateCheckPlugin()
        {
            return new ECPSEDOCheckSalaryRequestDocPlugin();
        }

        /// <summary>
        /// The salary values are read from loadedXml but written into the document node taken from
        /// the xml argument.
        /// </summary>
        protected override void addExtraHeaders(XmlDocument xml)
        {
            base.addExtraHeaders(xml);
            ECPSEDOVnimParser.AddSalaryHeaders(document, loadedXml, document.getDocumentXmlNode(xml));
        }
    }

    /// <summary>
    /// ДокПлагина отображения запроса о заработке ЗапросОЗарПлатеЕЦП
    /// </summary>
    [CourierDocPluginAttribute]
    public class ECPSEDOSalaryRequestDocPlugin : FSSEDODocPlugin
    {
        protected override void init()
        {
            base.init();
            this.code = "ЗапросОЗарПлатеЕЦП";
        }
    }

    [CourierDocPluginAttribute]
    public class ECPSEDOSalaryProactiveExchangePlugin : FSSEDOIncomingDocExchangePlugin
    {
        protected override void init()
        {
            base.init();
            code = "32210";
        }

        /// <summary>
        /// Besides the salary headers, every 32210 message gets a fixed ТипСообщ header describing
        /// it as data for the first three days of incapacity.
        /// </summary>
        protected override void processMessageXml(XmlDocument xmlBody)
        {
            XmlNode docNode = document.getDocumentXmlNode();
            ECPSEDOVnimParser.AddSalaryHeaders(document, xmlBody, docNode);
            FSSEDOVnimUtil.AddHeader(document, docNode, "ТипСообщ", "Сведения для расчета первых трех дней нетрудоспособности", false);
            document.updateDocContentXML(docNode.OwnerDocument);
        }
    }

    [CourierDocPluginAttribute]
    public class ECPSEDOSalaryResponseExchangePlugin : FSSEDOIncomingDocExchangePlugin
    {
        protected override void init()
        {
            base.init();
            code = "32110";
            originalDocNeeded = true;
        }

        /// <summary>
        /// Status headers and salary headers go into the same node and are saved before the result
        /// is applied. The original document therefore changes only after this reply's content is
        /// stored.
        /// </summary>
        protected override void processMessageXml(XmlDocument xmlBody)
        {
            XmlNode docNode = document.getDocumentXmlNode();
            ECPSEDOVnimParser.AddStatusHeaders(document, xmlBody, docNode);
            ECPSEDOVnimParser.AddSalaryHeaders(document, xmlBody, docNode);
            document.updateDocContentXML(docNode.OwnerDocument);
            ECPSEDOResultProcessor.Apply(document, originalDocument, xmlBody, "Получены сведения о заработке застрахованного лица");
        }
    }
}
