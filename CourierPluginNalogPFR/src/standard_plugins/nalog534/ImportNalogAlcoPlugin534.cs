/*
 * Imports an alcohol tax document as type "NALOGALCO534" through the base importer and, after a
 * successful import, adds a warrant document when one is needed.
 */
using MelveLin.GUI;
using MelveLin.util;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;
using Courier.NET.DB;
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.nalog;

namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
    public class ImportNalogAlcoPlugin534 : ImportNalogAlcoDocPlugin
    {
        protected override void init()
        {
            base.init();
            docType = "NALOGALCO534";
        }

        public override bool import(string filename)
        {
            bool success = base.import(filename);
            if (!success) return false;

            if (isWarrantNeeded) addWarrantDocument(doveritel, TaxCode1, TaxCode2);
            return true;
        }

        protected override void checkIfAccountWarrantNeeded()
        {
            // Passes an empty representative name, so the check uses only the taxpayer's INN and
            // KPP.
            isWarrantNeeded = checkForWarrantNeeded(innNP, kppNP, "", out doveritel, true);
        }
    }
}
