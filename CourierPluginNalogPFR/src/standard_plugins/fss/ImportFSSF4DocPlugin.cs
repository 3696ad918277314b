/*
 * Import plugin for incoming Form 4 files. It keeps the Form 4 import plugin's filter and check
 * plugin, and changes only the code, form title and description.
 */
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.fss
{
  /// <summary>
  /// Плагин для импорта входящего документа Ф4
  /// </summary>
  [CourierDocPlugin]
  public class ImportFSSF4DocPlugin : ImportFSSForm4Plugin
  {
    protected override void init()
    {
      base.init();
      code = "Форма_4";
    }

    protected override string getFormTitle()
    {
      return "Импорт файла Форма 4";
    }

    protected override string generateDescription()
    {
      return "Файл Форма 4";
    }
  }
}
