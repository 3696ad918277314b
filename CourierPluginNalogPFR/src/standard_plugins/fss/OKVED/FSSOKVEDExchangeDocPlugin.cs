/*
 * Adjusts the exchange step for ОКВЭД_Заяв. A certificate is accepted for encryption when its sign
 * rights share a bit with the OKVED flags. Preparing to send only records a history entry naming
 * the recipient certificates.
 */
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using System.Windows.Forms;
using MelveLin.engine;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.X509Certificates;
using MelveLin.GUI;
using System.Security.Cryptography;
using Courier.NET.GUI;
using CourierPluginNalogPFR.standard_plugins.fss.OKVED.util;
using CourierPluginNalogPFR.FSSOkved;
using CourierPluginNalogPFR.standard_plugins.fss.GOST;

namespace CourierPluginNalogPFR.standard_plugins.fss.OKVED
{
    [CourierDocPlugin]
    public class FSSOKVEDExchangeDocPlugin : DefaultExchangeDocPlugin
    {
        protected override void init()
        {
            base.init();
            this.docType = "ФСС";
            this.code = "ОКВЭД_Заяв";
        }

        protected override bool isCertSuitableForCrypting(CourierCert cert)
        {
            // Any single shared bit is enough; SignRights does not need to hold all of the flags.
            return (cert.SignRights & SignFSSDocPlugin.FSS_OKVED_FLAGS) != 0; 
        }

        public override bool prepareToSend(X509Certificate2Collection rcptCerts)
        {
            // Always returns true. Nothing is transformed here; the history entry is the only
            // effect.
            addCryptOperationToHistory(rcptCerts, "Документ подготовлен к отправке", "Сертификат получателя");
            return true;
        }
    }
}
