/*
 * Registers the NALOG-OFFICE document type with format checking off and description editing on,
 * the same type name the Office import plugin produces.
 */
using System.Windows.Forms;
using MelveLin.util;
using MelveLin.GUI;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using Courier.NET.Utils;
using MelveLin.engine;

namespace Courier.NET.standard_plugins.nalog
{
    [CourierDocPlugin]
    public class NalogOfficeDocPlugin : DefaultDocumentPlugin
    {

        protected override void init()
        {
            docType = "NALOG-OFFICE";
            isFormatCheckApplicable = false;
            isEditDescApplicable = true;

        }

    }
}
