/*
 * Registers a create plugin for FVBG534 documents on top of the FNS create plugin, differing only
 * in document type and in skipping warrant wrapping.
 */
using System.Windows.Forms;

using Courier.NET.GUI;
using Courier.NET.DB;
using Courier.NET.engine;

using MelveLin;
using MelveLin.mns;
using MelveLin.engine;
using MelveLin.util;
using MelveLin.GUI;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel.Security;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.BankGarant
{
    [CourierDocPlugin]
    public class CreateBGDocPlugin : CreateFNSDocPlugin
    {
        protected override void init()
        {
            base.init();
            this.docType = "FVBG534";
        }

        /// <summary>
        /// Left empty so that no warrant is added for either tax code with this document type.
        /// </summary>
        public override void addWarrantIfNeed(string TaxCode1, string TaxCode2)
        {
            // в этом варианте доверенность не нужна, заворачивать ничего не надо
        }
    }
}
