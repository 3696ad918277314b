namespace CourierPluginNalogPFR.FSSELN
{
    using System;
    using System.Xml;
    using CourierPluginNalogPFR.Utils;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface FileOperationsLnChannel : CourierPluginNalogPFR.FSSELN.FileOperationsLn, System.ServiceModel.IClientChannel {
    }
    
    /// <summary>
    /// Клиент сервиса ЭЛН FileOperationsLn (конечная точка "FileOperationsLnPort", WSHttpBinding): обмен -
    /// простым HTTP-запросом SOAP (см. FSSSoapHttpClient)
    /// </summary>
    public partial class FileOperationsLnClient : FSSSoapHttpClient<FileOperationsLn>, CourierPluginNalogPFR.FSSELN.FileOperationsLn {
        
        public const string NS = "http://ru/ibs/fss/ln/ws/FileOperationsLn.wsdl";
        
        public FileOperationsLnClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        private static void fill(WSResult res, XmlElement reply) {
            res.REQUEST_ID = value(reply, "REQUEST_ID");
            int status;
            int.TryParse(value(reply, "STATUS"), out status);
            res.STATUS = status;
            res.MESS = value(reply, "MESS");
        }
        
        public FileOperationsLnUser_getLNData_Out getPrivateLNData(string regNum, string lnCode, string snils) {
            XmlElement reply = call(NS + "/getPrivateLNData", body => {
                XmlElement op = add(body, NS, "getPrivateLNData", null);
                add(op, NS, "regNum", regNum);
                add(op, NS, "lnCode", lnCode);
                add(op, NS, "snils", snils);
            });
            FileOperationsLnUser_getLNData_Out res = new FileOperationsLnUser_getLNData_Out();
            fill(res, reply);
            res.DATA = text(reply, "DATA");
            return res;
        }
        
        public WSResult prParseReestrFile(prParseReestrFileType request) {
            XmlElement reply = call(NS + "/prParseReestrFile", body => {
                XmlElement op = add(body, NS, "prParseReestrFile", null);
                XmlElement req = add(op, NS, "request", null);
                add(req, NS, "regNum", request.regNum);
                if (request.ROWSET != null)
                    foreach (XmlElement row in request.ROWSET)
                        req.AppendChild(body.OwnerDocument.ImportNode(row, true));
            });
            WSResult res = new WSResult();
            fill(res, reply);
            return res;
        }
    }
}
