/*
 * Defines the plugins for the 12010 disability-children request: a format check, a display plugin,
 * an import plugin, and exchange plugins for the 12210 reject reply and the 12110 result reply.
 * Each class only sets its identifiers in init and leaves all processing to its base class. The
 * import plugin gets its format check by creating the check plugin declared here. It builds its
 * file-dialog filter from the subject text that FSSEDOReference returns for its message type.
 */
using Courier.NET.engine;

using System.Xml;

using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.DisabilityChildren
{
    /// <summary>
    /// ДокПлагина проверки формата запроса 12010
    /// </summary>
    [CourierDocPluginAttribute]
    public class ECPSEDOCheck12010DocPlugin : CheckFSSDocPlugin
    {
        /// <summary>
        /// Unlike the other init overrides here, this one does not call base.init and sets docType,
        /// code and LifeSpanCode itself.
        /// </summary>
        protected override void init()
        {
            docType = "ФССЭДО";
            code = "12010";
            LifeSpanCode = "12010";
        }

        /// <summary>
        /// The xmlDoc argument is ignored, so every 12010 document is checked as format version
        /// "1.0".
        /// </summary>
        protected override string getFSSFormatVersion(XmlDocument xmlDoc)
        {
            return "1.0";
        }
    }

    /// <summary>
    /// ДокПлагина отображения запроса 12010
    /// </summary>
    [CourierDocPluginAttribute]
    public class ECPSEDO12010DocPlugin : FSSEDODocPlugin
    {
        protected override void init()
        {
            base.init();
            code = "12010";
        }
    }

    [CourierDocPluginAttribute]
    public class ECPSEDO12010RejectPlugin : FSSEDOExchangeDisabilityChildrenRejectPlugin
    {
        /// <summary>
        /// The reject reply has its own code, 12210. originalDocNeeded is turned on, as in the
        /// other reply plugins in these files.
        /// </summary>
        protected override void init()
        {
            base.init();
            code = "12210";
            originalDocNeeded = true;
        }
    }

    [CourierDocPluginAttribute]
    public class ECPSEDO12010ResultPlugin : FSSEDOExchangeDisabilityChildrenResultPlugin
    {
        protected override void init()
        {
            base.init();
            code = "12110";
            originalDocNeeded = true;
        }
    }

    /// <summary>
    /// ДокПлагина импорта запроса 12010
    /// </summary>
    [CourierDocPluginAttribute]
    public class ECPSEDOImport12010DocPlugin : ImportFSSEDODocPlugin
    {
        protected override void init()
        {
            base.init();
            docType = "ФССЭДО";
            code = "12010";
            messageType = "12010";
        }

        /// <summary>
        /// Always returns true, so no file is turned away by the extra name or content check.
        /// </summary>
        protected override bool customCheck(string filename)
        {
            return true;
        }

        protected override DefaultCheckDocPlugin getCheckPlugin()
        {
            return new ECPSEDOCheck12010DocPlugin();
        }

        /// <summary>
        /// The result is two description|pattern pairs, for example
        /// "&lt;subject&gt;|disabilityChildrenRequest_*.xml|Все XML-файлы|*.xml". The first pair
        /// shows only 12010 request files and the second shows every XML file.
        /// </summary>
        public override string getFileDialogFilter()
        {
            return FSSEDOReference.getSubjectFSS(messageType) + "|disabilityChildrenRequest_*.xml|Все XML-файлы|*.xml";
        }
    }
}
