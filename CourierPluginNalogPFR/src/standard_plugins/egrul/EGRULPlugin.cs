/*
 * Registers a document plugin for the EGRUL type that also lists EGRIP as an alias type, turns off
 * format checking and makes the check action succeed at once. The constants class holds the type
 * names, request, response and error kinds, extended property keys and the attachment type label.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Courier.NET;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.egrul
{
    [Courier.NET.engine.CourierDocPlugin]
    public class EGRULDocPlugin : DefaultDocumentPlugin
    {
        protected override void init()
        {
            docType = EGRULIPConsts.EGRUL;
            permittedSignFlags = 7;
            isFormatCheckApplicable = false;
        }

        public override List<string> getPluginAliasTypes()
        {
            // Each call builds a new list whose only entry is EGRIP.
            return new List<string>() { EGRULIPConsts.EGRIP };
        }

        protected override bool performCheckAction(CourierAction action, bool silentIfOK, bool showCancelBtn,
            out DialogResult dialogResult)
        {
            // The action and both flags are ignored, so every check reports OK and returns true.
            dialogResult = DialogResult.OK;
            return true;
        }
    }

    public class EGRULIPConsts
    {
        public const string EGRUL = "EGRUL";
        public const string EGRIP = "EGRIP";

        public const string DOCTYPE_REQUEST = "REQUEST";
        public const string DOCTYPE_RESPONSE = "RESPONSE";
        public const string DOCTYPE_ERROR = "ERROR";

        public const string EXT_PROPERTY_EGRN_SOS = "EGRN_SOS";
        public const string EXT_PROPERTY_EGRN_PWD = "EGRNPWD";

        public const string DOC_ATT_TYPE = "Вложение";
    }
}
