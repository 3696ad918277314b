/*
 * Registers the "UtpDoc" type on top of the PFR exchange plugin and treats every incoming
 * container of this type as a service message.
 */
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.standard_plugins.pfr;

namespace CourierPluginNalogPFR.standard_plugins {
    [CourierDocPlugin]
    class ExchangeUtpDocPlugin : PfrExchangeDocPlugin {
        protected override void init() {
            docType = "UtpDoc";
        }

        protected override bool isServiceMessage(MelveLin.transport.UniFormatContainer container) {
            return true;
        }
    }
}
