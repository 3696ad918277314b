using MelveLin.transport;

namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
    /// <summary>
    /// Базовый плагин для большинства исходящих плагинов обмена с ПФР 5.34 версии. должен настраиваться в наследуемом плагине.
    /// </summary>
    [Courier.NET.engine.CourierDocPlugin]
    public class ExchangeNalogXmlDocPlugin534 : ExchangeDocPlugin534Base
    {
        /// <summary>
        /// Base for outgoing XML exchange plugins; subclasses set the remaining settings after
        /// calling this.
        /// </summary>
        protected override void init()
        {
            base.init();
            docType = "NALOGXML534"; // не Courier-тип, как напоминание
            mainDocContentType = "xml";
        }

        /// <summary>
        /// Returns an empty notice, so nothing extra is shown after exchange.
        /// </summary>
        public override string getNoticeAfterExchange()
        {
            return "";
        }
    }
}
