/*
 * Handles the life-event message ИнфОЖизнСобытииЕЦП: its format check, import of eventLife*.xml
 * files as message 10910, display, and the 11210 result exchange, which needs the original
 * document. Only the result plugin has logic of its own. It writes status headers into the
 * document XML, saves it, then applies the outcome through ECPSEDOResultProcessor.
 */
using System.Xml;
using System.Xml.XPath;

using MelveLin.util;

using Courier.NET.DB;
using Courier.NET.engine;

using System.Windows.Forms;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.ProactiveECP.LifeEvent
{
    [CourierDocPluginAttribute] public class ECPSEDOCheckLifeEventDocPlugin : ECPSEDOCheckProactiveDocPlugin
    {
        protected override string DocumentCode { get { return "ИнфОЖизнСобытииЕЦП"; } }
    }

    [CourierDocPluginAttribute]
    public class ECPSEDOImportLifeEventDocPlugin : ECPSEDOImportProactiveDocPlugin
    {
        protected override string DocumentCode { get { return "ИнфОЖизнСобытииЕЦП"; } }
        /// <summary>
        /// 10910 is the message type whose UUID the 10010 request handler reads with
        /// GetMessageUuid10910 to find a life event to link.
        /// </summary>
        protected override string MessageCode { get { return "10910"; } }
        protected override string FilePattern { get { return "eventLife*.xml"; } }
        protected override DefaultCheckDocPlugin CreateCheckPlugin()
        {
            return new ECPSEDOCheckLifeEventDocPlugin();
        }
    }

    [CourierDocPluginAttribute]
    public class ECPSEDOLifeEventDocPlugin : FSSEDODocPlugin
    {
        protected override void init()
        {
            base.init();
            code = "ИнфОЖизнСобытииЕЦП";
        }
    }

    [CourierDocPluginAttribute]
    public class ECPSEDOExchangeLifeEventResultPlugin : FSSEDOIncomingDocExchangePlugin
    {
        protected override void init()
        {
            base.init();
            code = "11210";
            originalDocNeeded = true;
        }

        /// <summary>
        /// The status headers are saved before ECPSEDOResultProcessor.Apply updates the original
        /// life-event document.
        /// </summary>
        protected override void processMessageXml(XmlDocument xmlBody)
        {
            XmlNode docNode = document.getDocumentXmlNode();
            ECPSEDOVnimParser.AddStatusHeaders(document, xmlBody, docNode);
            document.updateDocContentXML(docNode.OwnerDocument);
            ECPSEDOResultProcessor.Apply(document, originalDocument, xmlBody, "Сообщение о жизненном событии успешно обработано СФР");
        }
    }
}
