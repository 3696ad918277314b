using System;
using Courier.NET.engine;
using Courier.NET.DB;
using MelveLin.util;
using System.Xml.Serialization;
using MelveLin.transport;
using MelveLin.GUI;
using Courier.NET.GUI;
using System.Security.Cryptography.X509Certificates;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.NDFL
{
	/// <summary>
	/// Результат сдачи 2-НДФЛ в спец. формате от НО
	/// </summary>
	[CourierDocPlugin]
	public class NdflResultDocPlugin534: FNSServiceDocPlugin
	{
		/// <summary>
		/// Handles the office's 2-NDFL result documents under code 08_04.
		/// </summary>
		protected override void init() 
		{
			base.init();
			code = "08_04";
		}
		/// <summary>
		/// Переопределяем для нормального типа входящих квитанций
		/// </summary>
		/// <param name="filename"></param>
		/// <param name="docType"></param>
		/// <returns></returns>
		protected override string getNorraVelDocType(string filename, string docType){
			// The prefix match ignores case, so "reestr_" and "Prot_" also match. Any other prefix
			// falls through to the base mapping.
			string fileUpper = filename.ToUpper();
			if(fileUpper.StartsWith("REESTR_")){
				return "acceptanceResult2NdflRegistry";
			}else if(fileUpper.StartsWith("PROT_")){
				return "acceptanceResult2NdflProtocol";
			}
			
			return base.getNorraVelDocType(filename, docType);
		}
	}
}
