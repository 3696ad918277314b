/*
 * Wraps one request or response body of the okved confirmation service in a message object, with
 * each subclass fixing the body type. The client builds request wrappers from plain bodies,
 * serializes their body into the SOAP body, and returns response wrappers whose body it fills by
 * parsing the reply.
 */
namespace CourierPluginNalogPFR.FSSOkved
{
    /// <summary>
    /// Сообщение операции сервиса ОВЭД (OkvedConfirmOpenService): один элемент тела
    /// </summary>
    public class OkvedConfirmMessage<T> {
        
        /// <summary>
        /// A public field, not a property: the client passes request.body to XmlSerializer and
        /// reads response.body back after the call.
        /// </summary>
        public T body;
        
        public OkvedConfirmMessage(T body) {
            this.body = body;
        }
    }
    
    public class okvedConfirmRequest : OkvedConfirmMessage<OKVEDConfirmationRequestType> {
        public okvedConfirmRequest(OKVEDConfirmationRequestType body) : base(body) { }
    }
    
    public class okvedConfirmResponse : OkvedConfirmMessage<baseResponse> {
        public okvedConfirmResponse(baseResponse body) : base(body) { }
    }
    
    public class getResultByIdRequest1 : OkvedConfirmMessage<getResultByIdRequest> {
        public getResultByIdRequest1(getResultByIdRequest body) : base(body) { }
    }
    
    public class getResultByIdResponse : OkvedConfirmMessage<requestHistoryResponse> {
        public getResultByIdResponse(requestHistoryResponse body) : base(body) { }
    }
    
    /// <summary>
    /// Same body type as getResultByIdRequest1; the client only changes the SOAP action and the
    /// root element name it writes ("getStateRequest").
    /// </summary>
    public class getStateRequest : OkvedConfirmMessage<getResultByIdRequest> {
        public getStateRequest(getResultByIdRequest body) : base(body) { }
    }
    
    public class getStateResponse : OkvedConfirmMessage<baseResponse> {
        public getStateResponse(baseResponse body) : base(body) { }
    }
}
