/*
 * Document plugin for the OKVED request that keeps all editing behavior of its base class and only
 * replaces the document code.
 */
using System.Windows.Forms;

using MelveLin.util;
using MelveLin.GUI;
using MelveLin.engine;

using Courier.NET.DB;
using Courier.NET.VisualComponents;
using Courier.NET.engine;
using Courier.NET.GUI;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.OKVED;

using Microsoft.CSharp;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.OKVED
{
	[CourierDocPlugin]
	public class FSSEDOEditOkvedReqDocPlugin : FSSEDOEditPlugin
  {

    protected override void init()
    {
      base.init();
      // Assigned after base.init so it overrides any code set there.
      code = "ОКВЭД_Заяв";
    }
	}

}
