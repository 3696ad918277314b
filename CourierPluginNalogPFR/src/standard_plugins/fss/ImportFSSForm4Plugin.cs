/*
 * Import plugin for outgoing Form 4 files. The dialog filter limits selection to files named after
 * the registration number, parsing goes through FSSForm4ParsingFilterPlugin, and checking goes
 * through CheckFSSF4DocPlugin.
 */
using Courier.NET.DB;
using Courier.NET.engine;
using System;

namespace CourierPluginNalogPFR.standard_plugins.fss
{
  /// <summary>
  /// Плагин для импорта исходящего документа Форма 4
  /// </summary>
  [CourierDocPlugin]
  public class ImportFSSForm4Plugin : ImportFssDocPlugin
  {
    protected override void init()
    {
      base.init();
      code = "Форма4";
    }

    public override string getFileDialogFilter()
    {
      var ext = engine.LocalOrganization.code;

      bool isAccRepresentative = CourierAbonentFSSClient.isAccRepresantative(engine.LocalOrganization);
      if (isAccRepresentative)
        ext = "??????????";

      // With code 1234567890 the filter is "Форма 4|1234567890_????.xml;1234567890_????_??.xml";
      // representatives get ten question marks in place of the code.
      return "Форма 4|" + ext + "_????.xml;" + ext + "_????_??.xml";
    }

    public override Type getFileParsingFilterType()
    {
      FSSForm4ParsingFilterPlugin plugin = new FSSForm4ParsingFilterPlugin();
      return plugin.GetType();
    }

    protected override DefaultCheckDocPlugin getCheckPlugin()
    {
      return new CheckFSSF4DocPlugin();
    }
  }
}
