/*
 * The base РСВ document plugin, built on the common PFR document plugin. init runs the base setup
 * and then sets the version tag, which the 2014 and 2015 subclasses overwrite in turn.
 */
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

using Courier.NET.DB;
using Courier.NET.engine;

using MelveLin.transport;
using MelveLin.util;
using MelveLin.engine;
using Courier.NET.standard_plugins.pfr.sved;

namespace CourierPluginNalogPFR.standard_plugins.pfr.sved
{
	/// <summary>
	/// Summary description for PfrRSVDocPlugin.
	/// </summary>	
	[CourierDocPlugin]
	public class PfrRSVDocPlugin : Courier.NET.standard_plugins.pfr.PfrDocPlugin
	{
        protected override void init()
        {
            base.init();

            version = "РСВ";
        }
	}
}
