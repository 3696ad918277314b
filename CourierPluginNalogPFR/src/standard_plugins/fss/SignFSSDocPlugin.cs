/*
 * Signs documents of type "ФСС" by passing content and certificate to FSSUtils.sign, and counts a
 * document as signed once bit 1 of its signature flags is set.
 */
using MelveLin;
using MelveLin.GUI;
using MelveLin.transport;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using GostCryptography.Cryptography;
using System;
using System.Security.Cryptography.X509Certificates;

namespace CourierPluginNalogPFR.standard_plugins.fss
{
    [CourierDocPlugin]
    public class SignFSSDocPlugin : DefaultSignDocPlugin
    {
        public static String OID_REGNUM = "OID.1.2.643.3.141.1.1";
        public static String OID_FSS_CODE = "OID.1.2.643.3.141.1.2";
        #region FSS New Services flags
        /// <summary>
        /// Each service flag is a separate bit (4096, 8192, 16384), so FSSNEW_SERVICES_ALL_FLAGS is
        /// their sum, 28672, and a mask test with &amp; picks out any one service.
        /// </summary>
        public const int FSS_ELN_FLAGS = 4096;
        public const int FSS_OKVED_FLAGS = 8192;
        public const int FSS_SEDO_FLAGS = 16384;
        public const int FSSNEW_SERVICES_ALL_FLAGS = FSS_ELN_FLAGS | FSS_OKVED_FLAGS | FSS_SEDO_FLAGS;
        
        #endregion

        protected override void init()
        {
            this.docType = "ФСС";
            // Only the client signature bit, 1, may be set by this plugin; checkSignaturesSet
            // tests the same bit.
            this.permittedSignFlags = 1;
        }

        public override bool checkSignaturesSet()
        {
            int alreadyExistingFlags = this.getSignatureFlags();
            Boolean hasClientSign = (alreadyExistingFlags & 1) != 0;
            return hasClientSign;
        }
        
        protected override bool isCertSuitable(CourierCert courierCert)
        {
            // Adds no rules of its own: a certificate suits exactly when the base check accepts
            // it.
            if (!base.isCertSuitable(courierCert))
                return false;
            return true;
        }


        protected override
            byte[] signFile(byte[] docContent, X509Certificate2 cert)
        {
           return FSSUtils.sign(docContent, cert);
        }

        protected override void checkSignature(byte[] docContent, CourierSignature signature)
        {
            //Общепринятый способ с удалением пробелов не работает, так как для подписи ФСС использует не
            //стандартный метод.
            base.checkSignature(docContent, signature);
        }
    }
}
