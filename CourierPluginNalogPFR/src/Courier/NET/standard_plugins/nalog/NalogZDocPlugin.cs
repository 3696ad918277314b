/*
 * Registers the NALOG534ZIV document type with format checking off and description editing on, and
 * lists ZIV as an alias type name.
 */
using System.Collections.Generic;
using MelveLin.util;
using MelveLin.GUI;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using Courier.NET.Utils;
using MelveLin.engine;
using System.Xml.Serialization;
using MelveLin.mns;

namespace Courier.NET.standard_plugins.nalog
{
    [CourierDocPlugin]
    public class NalogZDocPlugin : DefaultDocumentPlugin
    {
        protected override void init()
        {
			
            docType = "NALOG534ZIV";
            isFormatCheckApplicable = false;
            isEditDescApplicable = true;
        }

        public override List<string> getPluginAliasTypes()
        {
            return new List<string> { "ZIV" };
        }
    }
}
