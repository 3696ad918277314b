/*
 * Accepts a file for the ON_DOCNPNO inventory import only when its name, ignoring case, starts
 * with "ON_DOCNPNO_"; all other behaviour comes from the inventory filter.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Courier.NET.DB;
using Courier.NET.engine;
using System;
using Courier.NET.Utils;
using System.IO;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ut229
{
    public class ONDOCNPNOParsingFilterPlugin : UT229OpisParsingFilterPlugin
    {
        public override bool isContentSuitable()
        {
            string name = Path.GetFileName(fullPath).ToUpper();
            return name.StartsWith("ON_DOCNPNO_");
        }
    }
}
