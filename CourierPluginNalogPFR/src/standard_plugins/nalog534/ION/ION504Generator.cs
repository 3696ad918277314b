/*
 * Adds no members, so it inherits ION503Generator's static generation as it is.
 */
using System.Windows.Forms;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.nalog534.ION;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ION
{
    public class ION504Generator : ION503Generator
    {
    }
   
}
