/*
 * Registers the document plugin for FSS error messages. init tags it with the shared FSS document
 * type and the error code. The signature check action is switched off; every other action follows
 * the base plugin.
 */
using Courier.NET.engine;
using MelveLin.engine;
using MelveLin.util;
using System.Net.Mime;
using System.Security.Cryptography.Xml;
using Courier.NET.DB;
using Courier.NET.GUI;

namespace CourierPluginNalogPFR.standard_plugins.fss
{
	[CourierDocPlugin]
	public class FSSErrorDocPlugin : FSSDocPlugin
	{

    protected override void init()
    {
      docType = FSS_DOC_TYPE;
      code = FSS_ERROR_TYPE;
    }

    public override bool isActionEnabled(string actionName)
    {
      //для неподписанного сообщения "Уведомление об установлении структуры (формата) ЭМИО" нельзя проверить подписи
      if (actionName == "CHECK_SIGNATURES")
        return false;
      
      return base.isActionEnabled(actionName);
    }
  }

}
