/*
 * Exchange plugin for the OKVED request that reuses the base exchange logic under its own document
 * code.
 */
using MelveLin.util;
using Courier.NET.DB;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.OKVED
{
	public class FSSEDOExchangeOkvedReqDocPlugin : FSSEDOExchangeDocPlugin
	{

    protected override void init()
    {
      base.init();
      code = "ОКВЭД_Заяв";
    }
	}

}
