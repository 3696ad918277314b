/*
 * Loads an outgoing ПрекОтпПоУходу notice (message type 10410) through the base import.
 * FSSEDOCheckNoticeTerminationDocPlugin validates it, and the file dialog offers
 * noticeTermination*.xml or any XML file.
 */
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.util;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.LifeEvent;
using MelveLin;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.NoticeTermination
{
    /// <summary>Плагин для загрузки исходящего документа "Извещение о прекращении выплаты" с компонента ЕЦП</summary>
    [CourierDocPlugin]
    public class FSSEDOImportNoticeTerminationECPDocPlugin : ImportFSSEDODocPlugin
    {
        protected override void init()
        {
            base.init();

            docType = "ФССЭДО";
            code = "ПрекОтпПоУходу";
            messageType = "10410";
        }

        protected override bool customCheck(string filename)
        {
            // No file name is rejected by the custom check.
            return true;
        }

        protected override DefaultCheckDocPlugin getCheckPlugin()
        {
            return new FSSEDOCheckNoticeTerminationDocPlugin();
        }

        public override string getFileDialogFilter()
        {
            return FSSEDOReference.getSubjectFSS(messageType) + "|noticeTermination*.xml|Все XML-файлы|*.xml";
        }
    }
}
