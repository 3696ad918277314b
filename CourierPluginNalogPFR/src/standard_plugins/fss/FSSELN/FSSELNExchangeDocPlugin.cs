/*
 * Exchange plugin for answers to sick-leave records: it limits encryption to certificates with FSS
 * sick-leave rights and reduces send preparation to a history entry.
 */
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using MelveLin;
using CourierNETLib.DB;
using Courier.NET;
using MelveLin.GUI;
using Courier.NET.DB;
using TcKs.MSOffice.Excel;
using CourierPluginNalogPFR.standard_plugins.fss.FSSELN.util;
using CourierNETLib;
using CourierNETLib.VisualComponents;
using Courier.NET.GUI;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.fss.FSSELN
{
    [CourierDocPluginAttribute()]
    public class FSSELNExchangeDocPlugin : DefaultExchangeDocPlugin
    {
        protected override void init()
        {
            base.init();
            docType = "ФСС";
            code = "ЭЛН_Ответ";
        }

		protected override bool isCertSuitableForCrypting(CourierCert cert)
        {
            // Any one of the FSS_ELN_FLAGS bits in the certificate's rights is enough, since the
            // AND only has to be non-zero.
            return (( cert.SignRights & SignFSSDocPlugin.FSS_ELN_FLAGS ) != 0);
        }

        public override bool prepareToSend(X509Certificate2Collection rcptCerts)
        {
            // No encryption work happens here; it only records the recipient certificates in the
            // history and always reports success.
            addCryptOperationToHistory(rcptCerts, "Документ подготовлен к отправке", "Сертификат получателя");

            return true;
        }
    }
}
