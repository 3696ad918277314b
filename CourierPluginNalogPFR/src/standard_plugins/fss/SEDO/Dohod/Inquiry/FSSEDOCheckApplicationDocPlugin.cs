/*
 * Sets up checking for the settlement-statement application: init fixes the document type and uses
 * one code as both document code and life-span code.
 */
using System.Xml;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Dohod.Inquiry
{
    /// <summary>
    /// Check settings for the settlement-statement application; the format version is fixed at 1.0.
    /// </summary>
    [CourierDocPlugin]
    public class FSSEDOCheckApplicationDocPlugin : CheckFSSDocPlugin
    {
        #region Override methods
        protected override void init()
        {
            docType = "ФССЭДО";
            code = "ЗаявлСправРасч";
            LifeSpanCode = "ЗаявлСправРасч";
        }

        protected override string getFSSFormatVersion(XmlDocument xmlDoc)
        {
            // The xmlDoc argument is never read, so every such document is checked as version 1.0
            // whatever it declares.
            return "1.0";
        }
        #endregion
    }
}
