/*
 * Import plugin for outgoing Form 4a files. customCheck tests the loaded content against the local
 * organization: the XML must contain F4AREPORT. Unless isAccRepresantative holds for the
 * organization, both the REG_NUM of TITLE and the leading part of the file name must also equal
 * its code. The dialog filter and parsing filter limit selection to Form 4a files.
 */
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using MelveLin.GUI;
using MelveLin.util;
using System;
using System.IO;
using System.Xml;

namespace CourierPluginNalogPFR.standard_plugins.fss
{
  /// <summary>
  /// Плагин для импорта исходящего документа Ф4а
  /// </summary>
  [CourierDocPlugin]
  public class ImportFSSF4aDocPlugin : ImportFssDocPlugin
  {
    protected override void init()
    {
      base.init();
      code = "Форма4а";
    }

    protected override bool customCheck(string filename)
    {//Проверка регистрационного номера в файле
      XmlDocument ff4 = new XmlDocument();
      MemoryStream stream = new MemoryStream(content);
      ff4.Load(stream);

      // GetElementsByTagName returns an empty list when the tag is absent, and its indexer then
      // yields null.
      XmlNode node = ff4.GetElementsByTagName("F4AREPORT")[0];
      if (node == null)
      {
        ((GenericArmGUI)engine.getGUI()).showErrorMessage("В файле не обнаружен реквизит с регистрационным номером (F4AREPORT)!");
        return false;
      }
      node = ff4.GetElementsByTagName("TITLE")[0];
      string code = XmlUtil.getAttrValue(node, "REG_NUM");

      bool isAccRepresentative = CourierAbonentFSSClient.isAccRepresantative(engine.LocalOrganization);
      // This comparison of REG_NUM with the organization code is case-sensitive, while the file
      // name check below ignores case.
      if (!isAccRepresentative && code != ((CourierAbonent)engine.LocalOrganization).code)
      {
        ((GenericArmGUI)engine.getGUI()).showErrorMessage("Рег. номер " + code + " в документе не совпадает с рег. номером в настройках учетной записи!");
        return false;
      }

      filename = Path.GetFileName(filename); //оставляем только имя файла
      string[] words = filename.Split('_');
      // For example, "1234567890_0001_02.xml" gives regnum "1234567890", which must equal REG_NUM.
      string regnum = words[0];

      if (!isAccRepresentative && !regnum.Equals(code, StringComparison.InvariantCultureIgnoreCase))
      {
        ((GenericArmGUI)engine.getGUI()).showErrorMessage
          (
            $"Рег. номер в имени файла {regnum} не совпадает с рег. номером в документе {code}!"
          );
        return false;
      }
      return true;
    }

    public override Type getFileParsingFilterType()
    {
      // An instance is created only to obtain its runtime type.
      FSSForm4aParsingFilterPlugin plugin = new FSSForm4aParsingFilterPlugin();
      return plugin.GetType();
    }

    protected override DefaultCheckDocPlugin getCheckPlugin()
    {
      return new CheckFSSF4aDocPlugin();
    }

    public override string getFileDialogFilter()
    {
      var ext = engine.LocalOrganization.code;

      bool isAccRepresentative = CourierAbonentFSSClient.isAccRepresantative(engine.LocalOrganization);
      if (isAccRepresentative)
        ext = "??????????";

      return "Форма 4А|" + ext + "_????.xml;" + ext + "_????_??.xml";
    }

    protected override string generateDescription()
    {
      return "Файл Форма 4А";
    }

    protected override string getFormTitle()
    {
      return "Импорт файла Форма4а";
    }
  }
}
