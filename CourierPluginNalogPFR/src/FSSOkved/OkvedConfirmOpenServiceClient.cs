namespace CourierPluginNalogPFR.FSSOkved
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;
    using CourierPluginNalogPFR.Utils;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface OkvedConfirmOpenServiceChannel : CourierPluginNalogPFR.FSSOkved.OkvedConfirmOpenService, System.ServiceModel.IClientChannel {
    }
    
    /// <summary>
    /// Клиент сервиса подтверждения ОВЭД (конечная точка "OkvedConfirmOpenServicePort", WSHttpBinding):
    /// обмен - простым HTTP-запросом SOAP (см. FSSSoapHttpClient)
    /// </summary>
    public partial class OkvedConfirmOpenServiceClient : FSSSoapHttpClient<OkvedConfirmOpenService>, CourierPluginNalogPFR.FSSOkved.OkvedConfirmOpenService {
        
        public const string GTW_NS = "http://gtw.ws.fss.ru/openservice/okvedconfirmgtw";
        public const string NS = "http://ws.fss.ru/services/okvedconfirm";
        
        public OkvedConfirmOpenServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        private static void write(XmlElement body, string name, object value) {
            XmlDocument tmp = new XmlDocument();
            using (XmlWriter w = tmp.CreateNavigator().AppendChild())
                new XmlSerializer(value.GetType(), new XmlRootAttribute(name) { Namespace = NS }).Serialize(w, value);
            body.AppendChild(body.OwnerDocument.ImportNode(tmp.DocumentElement, true));
        }
        
        /// <summary>
        /// Ответ сервиса по локальным именам элементов
        /// </summary>
        public static void readBaseResponse(XmlElement reply, baseResponse res) {
            res.transportId = value(reply, "transportId");
            string status = value(reply, "requestStatus");
            if (!string.IsNullOrEmpty(status))
                res.requestStatus = (enumRequestStatus)Enum.Parse(typeof(enumRequestStatus), status);
            DateTime date;
            if (DateTime.TryParse(value(reply, "crDate"), CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                res.crDate = date;
            res.errorMessage = value(reply, "errorMessage");
        }
        
        public static requestHistoryResponse readHistoryResponse(XmlElement reply) {
            requestHistoryResponse res = new requestHistoryResponse();
            readBaseResponse(reply, res);
            res.requestId = value(reply, "requestId") ?? res.transportId;
            XmlElement pr = text(reply, "processingResult");
            if (pr != null) {
                res.processingResult = new processingResultType();
                List<requestState> states = new List<requestState>();
                List<resultType> results = new List<resultType>();
                foreach (XmlNode n in pr.ChildNodes) {
                    XmlElement e = n as XmlElement;
                    if (e == null) continue;
                    if (e.LocalName == "claimStatusInfo")
                        states.Add(new requestState() {
                            status = (enumOKVEDStatus)Enum.Parse(typeof(enumOKVEDStatus), value(e, "status")),
                            reason = value(e, "reason") });
                    else if (e.LocalName == "results")
                        results.Add(new resultType() { message = value(e, "message") });
                }
                res.processingResult.claimStatusInfo = states.ToArray();
                res.processingResult.results = results.ToArray();
            }
            return res;
        }
        
        public okvedConfirmResponse confirmOkved(okvedConfirmRequest request) {
            XmlElement reply = call(GTW_NS + "/OkvedConfirmOpenService/okvedConfirmRequest", body => write(body, "okvedConfirmRequest", request.body));
            baseResponse res = new baseResponse();
            readBaseResponse(reply, res);
            return new okvedConfirmResponse(res);
        }
        
        public baseResponse confirmOkved(OKVEDConfirmationRequestType okvedConfirmRequest1) {
            return confirmOkved(new okvedConfirmRequest(okvedConfirmRequest1)).body;
        }
        
        public getResultByIdResponse getResultById(getResultByIdRequest1 request) {
            XmlElement reply = call(GTW_NS + "/OkvedConfirmOpenService/getResultByIdRequest", body => write(body, "getResultByIdRequest", request.body));
            return new getResultByIdResponse(readHistoryResponse(reply));
        }
        
        public requestHistoryResponse getResultById(getResultByIdRequest getResultByIdRequest) {
            return getResultById(new getResultByIdRequest1(getResultByIdRequest)).body;
        }
        
        public getStateResponse getState(getStateRequest request) {
            XmlElement reply = call(GTW_NS + "/OkvedConfirmOpenService/getStateRequest", body => write(body, "getStateRequest", request.body));
            baseResponse res = new baseResponse();
            readBaseResponse(reply, res);
            return new getStateResponse(res);
        }
    }
}
