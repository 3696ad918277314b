/*
 * Sets exchange rules for ФССЭДО documents: the certificates it accepts for encryption and a send
 * preparation step that always succeeds.
 */
using MelveLin.util;
using MelveLin.engine;

using Courier.NET.DB;
using Courier.NET.engine;


namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO
{
    public class FSSEDOExchangeDocPlugin : DefaultExchangeDocPlugin
    {
        protected bool originalDocNeeded = false;
        protected string relatedUUID = "";

        protected System.Globalization.CultureInfo nfi = System.Globalization.CultureInfo.GetCultureInfo("En-US");

        protected override void init()
        {
            docType = "ФССЭДО";
        }

        protected override bool isCertSuitableForCrypting(CourierCert cert)
        {
            // Only certificates with the lowest bit of SignRights set are accepted. For example, 3
            // passes and 2 does not.
            return (cert.SignRights & 1) != 0;
        }
		
		public override bool prepareToSend(System.Security.Cryptography.X509Certificates.X509Certificate2Collection rcptCerts)
		{
            // Performs no preparation and reports success for any certificate collection.
            return true;
        }
    }
}
