/*
 * Check plugin for СведПФР_ЭДО documents: the main document is marked checkable, and
 * checkAttComplect accepts any set of attachments with an empty error message.
 */
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.VisualComponents;
using System.Collections.Generic;

namespace CourierPluginNalogPFR.standard_plugins.pfr.edo.check
{
    [CourierDocPlugin]
    public class PfrEDOCheckDocPlugin : PfrCheckPlugin
    {
        protected override void init()
        {
            this.docType = "СведПФР_ЭДО";
            this.isMainDocumentCheckable = true;
        }

        public override bool checkAttComplect(List<CourierAttachment> atts, out string errMsg)
        {
            errMsg = "";
            return true;
        }
    }
}
