/*
 * Registers a check plugin for insured person information that takes all its settings from init
 * and reports its format version without reading the document.
 */
using System.Xml;
using Courier.NET.DB;
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.fss.GOST;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.EmployeeInfo
{
  [CourierDocPlugin]
  public class FSSEDOCheckBenefitEmplInfoPlugin : CheckFSSDocPlugin
  {
    /// <summary>
    /// Check settings for insured person information; the format version is always 1.0.
    /// </summary>
    protected override void init()
    {
      docType = "ФССЭДО";
      code = "ИнфОЗастрЛице";
      // LifeSpanCode repeats the code value, as the other check plugins in this group do.
      LifeSpanCode = "ИнфОЗастрЛице";
    }

    protected override string getFSSFormatVersion(XmlDocument xmlDoc)
    {
      // The xmlDoc argument is never read, so even a null document yields this version.
      return "1.0";
    }
  }
}
