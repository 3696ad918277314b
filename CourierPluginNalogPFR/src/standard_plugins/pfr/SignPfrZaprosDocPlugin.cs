/*
 * Signing plugin for payment-clarification request documents, set to the document type
 * "УточнениеПлатежей" with permittedSignFlags of 1.
 */
using System.Net.Mail;
using Courier.NET.engine;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.standard_plugins.pfr;
using Courier.NET.standard_plugins;

namespace CourierPluginNalogPFR.standard_plugins.pfr
{
	[CourierDocPlugin]
    public class SignPfrZaprosDocPlugin : PfrSignDocPlugin
	{
		protected override void init()
		{
			docType = "УточнениеПлатежей";
			permittedSignFlags = 1;
		}

	}
}
