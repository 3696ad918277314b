/*
 * Handles incoming NALOG534IN service documents. It blocks encryption and signing for files whose
 * names start with "IZ_", and marks documents whose codes start with 01, 06 or 08 for export.
 * `performProcessAgain` exports those documents again after a successful base run.
 * `getNorraVelDocType` maps file-name prefixes to export type names, falling back to an empty
 * string.
 */
using System;
using Courier.NET.engine;
using MelveLin.util;
using System.Security.Cryptography.X509Certificates;
using Courier.NET.VisualComponents;
using Courier.NET.DB;
using System.Windows.Forms;
using MelveLin.GUI;
using MelveLin.engine;
using Courier.NET.standard_plugins.nalog;


namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
    /// <summary>
    /// Плагин для отправки и обработки сервисных документов (IZ_, PD_) ответов НО.
    /// </summary>
	[CourierDocPluginAttribute]
	public class FNSServiceDocPlugin:
       CourierPluginNalogPFR.standard_plugins.nalog.DefaultFNSDocPlugin
	{

        protected override void init()
        {
            base.init();
            docType = "NALOG534IN";
        }

        public override bool isActionEnabled(string actionName)
        {
            // The prefix test uses `ToUpper`, so "iz_" is matched too; all other actions and files
            // follow the base rules.
            if ((actionName == "CRYPT" || actionName == "SIGN") && document.filename.ToUpper().StartsWith("IZ_"))
                return false;
            else
                return base.isActionEnabled(actionName);
        }
        public override bool isExportableForNorravel()
        {
            string documentCode = document.Code;
            // A null code is never exportable.
            return (documentCode != null) && ((documentCode.StartsWith("01") || documentCode.StartsWith("06")) || documentCode.StartsWith("08"));
        }

        protected override bool performProcessAgain()
        {
            // A base failure is returned unchanged and skips the export.
            bool result = base.performProcessAgain();
            if (result == false)
                return result;
            if (isExportableForNorravel()) exportToNorraVel();
            return true;
        }


        protected override string getNorraVelDocType(string filename, string docType)
        {
            // A warrant type gives an empty result whatever the file name.
            if (docType == "доверенность")
                return "";

            String fileNameUpper = filename.ToUpper();
            if (fileNameUpper.StartsWith("PD_"))
                return "reportDateConfirmation";
            if (fileNameUpper.StartsWith("IZ_"))
                return "deliveryNotification";
            if (fileNameUpper.StartsWith("KV_"))
                return "acceptanceResultPositive";
            if (fileNameUpper.StartsWith("UO_"))
                return "acceptanceResultNegative";
            if (fileNameUpper.StartsWith("IV_"))
                return "processingResultPositive";
            if (fileNameUpper.StartsWith("UU_"))
                return "processingResultNegative";
            else
                return "";
        }

    }
}
