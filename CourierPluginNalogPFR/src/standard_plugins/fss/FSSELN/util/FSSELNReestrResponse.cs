/*
 * Parses the reply to a reestr file parse request, where an error status must not throw. Each
 * ERROR element in the FileOperationsLn namespace is added to errors as "[code] message".
 */
using MelveLin.util;
using System.Collections.Generic;
using System.Xml;

namespace CourierPluginNalogPFR.standard_plugins.fss.FSSELN.util
{
	public class FSSELNReestrResponse : FSSELNResponseBase
	{
        
        // Ошибки в файле
		public List<string> errors = new List<string>();
        

		public FSSELNReestrResponse() : base()
        {
			// Status errors are reported through the errors list rather than by throwing.
			this.throwErrorIfStatusBad = false;
            RennefenLogger.infoDevMode("Отключаем матюги в случае прихода ошибок...");
        }
        
		public FSSELNReestrResponse(string soap, FSSELNUtil.ElnVersions elnVersion) : base(soap, elnVersion)
        {
            
			XmlNodeList errsNodes = this.soapxml.GetElementsByTagName("ERROR", "http://ru/ibs/fss/ln/ws/FileOperationsLn.wsdl");
			foreach (XmlNode err in errsNodes)
			{
				// The prefix is read from each element, so the ERR_CODE and ERR_MESS lookups match
				// whatever prefix the server declared.
				string prefix = err.GetPrefixOfNamespace("http://ru/ibs/fss/ln/ws/FileOperationsLn.wsdl");
				string code = XmlUtil.getFirstSubnodeByTag(err, prefix + ":ERR_CODE").InnerText;
				string message = XmlUtil.getFirstSubnodeByTag(err, prefix + ":ERR_MESS").InnerText;	
                errors.Add("["+code+"] "+ message);
            }
            
        }

        protected override void parseData()
        {
			// Отключаем throw в случае ошибочного статуса
			this.throwErrorIfStatusBad = false;
            RennefenLogger.infoDevMode("Отключаем матюги в случае прихода ошибок...");

			base.parseData();
		}
		public override string getContentNodeName()
		{
			return "prParseReestrFileResponse";
		}
        
    }
}
