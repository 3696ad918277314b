/*
 * Imports a tax document as type "NALOG534" through the base importer. When a warrant is needed,
 * it adds a warrant document after a successful import and fills in the accountant's name. It also
 * skips the KPP check in the warrant and picks the one-window mode from settings.
 */
using MelveLin.GUI;
using MelveLin.util;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.standard_plugins.nalog;

namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
    [CourierDocPlugin]
    public class ImportNalog23Plugin534 : ImportNalog23DocPlugin
    {
        protected override void init()
        {
            base.init();
            docType = "NALOG534";
            // Sets the type and turns off mode141 after base.init, so these values replace
            // whatever the base assigned.
            mode141 = false;
        }

        public override bool import(string filename)
        {
            bool success = base.import(filename);
            if (!success) return false;

            // The warrant is added only after the base import succeeds, and only when
            // checkIfAccountWarrantNeeded has set isWarrantNeeded during it.
            if (isWarrantNeeded) addWarrantDocument(doveritel, TaxCode1, TaxCode2);
            return true;
        }

        protected override void checkIfAccountWarrantNeeded()
        {
            warrantDoc = null;

            // Commas in the manager's name become spaces before it is used to look for a warrant.
            string accRepFIO = header.ManagerFIO.Replace(",", " ").Trim();
            RennefenLogger.infoDevMode("ФИО УП: " + accRepFIO);

            isWarrantNeeded = checkForWarrantNeeded(innNP, kppNP, accRepFIO, out doveritel, true);

            if (!isWarrantNeeded) return;

            CourierAbonent localOrg = CourierEngine.Instance.LocalOrganization;
            // Without a warrant document or its representative signer, the name comes from the
            // local organization's LastName1/FirstName1/MiddleName1 properties. Otherwise it comes
            // from the signer, with the parts joined by spaces and trimmed.
            if (warrantDoc == null || warrantDoc.accRepSigner == null)
            {
                warrantAccountantFIO = (localOrg.getExtProperty("ExtInfo/LastName1") + " "
                        + localOrg.getExtProperty("ExtInfo/FirstName1") + " "
                        + localOrg.getExtProperty("ExtInfo/MiddleName1")).Trim();
            }
            else
            {
                AbonentInfo.FIO fio = warrantDoc.accRepSigner.fio;
                warrantAccountantFIO = (fio.lastName + " " + fio.firstName + " "
                    + fio.middleName).Trim();
            }
        }

        protected override void checkKPPInDover(string docfilename, string dovfilename)
        {
            //согласно тех задания (АРМ-четыре/маппинг.jpg, строка 122)
            //для 534-го проверка КПП в доверенности не проводится
        }

        public override bool isOneWindowMode()
        {
          // Because init sets docType to "NALOG534", the settings-based check applies unless
          // docType is changed later.
          return docType == "NALOG534" ? CourierEngine.isOneWindowModeBySettings() : CourierEngine.isOneWindowMode();
        }
    }
}
