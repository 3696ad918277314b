/*
 * Document plugin for РСВ_2015. It inherits everything from the РСВ_2014 plugin and only
 * overwrites the version tag after base init.
 */
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.GUI;
using MelveLin.transport;

namespace CourierPluginNalogPFR.standard_plugins.pfr.sved
{
	/// <summary>
	/// Summary description for PfrRSV2015DocPlugin.
	/// </summary>	
	[CourierDocPlugin]
	class PfrRSV2015DocPlugin : PfrRSV2014DocPlugin
    {
        protected override void init()
        {
            base.init();

            version = "РСВ_2015";
        }
	}
}
