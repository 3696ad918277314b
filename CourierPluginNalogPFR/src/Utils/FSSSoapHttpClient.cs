/*
 * Posts a SOAP 1.2 envelope with WS-Addressing headers over a plain HTTP request and hands back
 * the first element of the reply body. Subclasses pass call a callback that fills the Body
 * element, using add or their own serialization, and then read the reply with value and text by
 * local name only. TChannel is used only to build the contract description for Endpoint. call
 * opens the client itself; after Close, Abort or a transport failure, the instance cannot be
 * reopened.
 */
using System;
using System.IO;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Text;
using System.Xml;

namespace CourierPluginNalogPFR.Utils
{
    /// <summary>
    /// Клиент веб-сервиса СФР с привязкой WSHttpBinding (TransportWithMessageCredential): WCF под Mono
    /// такую привязку не открывает, поэтому обмен идет простым HTTP-запросом SOAP 1.2 (с WS-Addressing),
    /// а привязка, учетные данные и состояние клиента хранятся здесь, как у ClientBase.
    /// </summary>
    public abstract class FSSSoapHttpClient<TChannel> where TChannel : class
    {
        public const string SOAP12_NS = "http://www.w3.org/2003/05/soap-envelope";
        public const string WSA_NS = "http://www.w3.org/2005/08/addressing";

        /// <summary>
        /// Фабрика каналов: хранит учетные данные; канал не создается (обмен идет через сам клиент)
        /// </summary>
        public class SoapChannelFactory
        {
            /// <summary>
            /// This is the same object as the client's ClientCredentials, so a certificate set
            /// through ChannelFactory.Credentials is the one that call attaches.
            /// </summary>
            public ClientCredentials Credentials { get; private set; }

            public SoapChannelFactory(ClientCredentials credentials)
            {
                Credentials = credentials;
            }

            public TChannel CreateChannel()
            {
                return null;
            }
        }

        /// <summary>
        /// Starts as Created; Open moves it to Opened, Close and Abort both to Closed, and only a
        /// transport failure without an HTTP response in call sets Faulted.
        /// </summary>
        private CommunicationState state = CommunicationState.Created;

        public ServiceEndpoint Endpoint { get; private set; }
        public ClientCredentials ClientCredentials { get; private set; }
        public SoapChannelFactory ChannelFactory { get; private set; }

        protected FSSSoapHttpClient(string endpointConfigurationName, string remoteAddress)
        {
            // The binding only describes the endpoint: call reads none of its settings and posts
            // through HttpWebRequest.
            WSHttpBinding binding = new WSHttpBinding(SecurityMode.Transport);
            binding.Name = endpointConfigurationName;
            binding.MaxReceivedMessageSize = 100000000;
            // GetContract throws if TChannel is not a service contract type, and a null
            // remoteAddress makes EndpointAddress throw.
            Endpoint = new ServiceEndpoint(ContractDescription.GetContract(typeof(TChannel)), binding, new EndpointAddress(remoteAddress));
            ClientCredentials = new ClientCredentials();
            ChannelFactory = new SoapChannelFactory(ClientCredentials);
        }

        public CommunicationState State
        {
            get { return state; }
        }

        public void Open()
        {
            // Closed and Faulted are terminal: a new client instance is needed to call again.
            if (state == CommunicationState.Closed || state == CommunicationState.Faulted)
                throw new CommunicationObjectFaultedException("Клиент веб-сервиса закрыт");
            state = CommunicationState.Opened;
        }

        public void Close()
        {
            state = CommunicationState.Closed;
        }

        public void Abort()
        {
            state = CommunicationState.Closed;
        }

        /// <summary>
        /// Вызов операции: тело запроса пишет writeBody, возвращается первый элемент тела ответа;
        /// SOAP Fault - исключение FaultException с текстом причины
        /// </summary>
        protected XmlElement call(string action, Action<XmlElement> writeBody)
        {
            // This implicit Open throws for a closed or faulted client before any request is
            // built.
            if (state != CommunicationState.Opened)
                Open();
            XmlDocument req = new XmlDocument();
            XmlElement env = req.CreateElement("s", "Envelope", SOAP12_NS);
            req.AppendChild(env);
            // Declares the "a" prefix once on the envelope, so the header elements that use it
            // serialize without repeating the namespace.
            env.SetAttribute("xmlns:a", WSA_NS);
            XmlElement header = (XmlElement)env.AppendChild(req.CreateElement("s", "Header", SOAP12_NS));
            header.AppendChild(req.CreateElement("a", "Action", WSA_NS)).InnerText = action;
            // A new GUID for each call, so no two requests share a message ID.
            header.AppendChild(req.CreateElement("a", "MessageID", WSA_NS)).InnerText = "urn:uuid:" + Guid.NewGuid().ToString();
            header.AppendChild(req.CreateElement("a", "To", WSA_NS)).InnerText = Endpoint.Address.Uri.ToString();
            XmlElement body = (XmlElement)env.AppendChild(req.CreateElement("s", "Body", SOAP12_NS));
            writeBody(body);

            // UTF-8 without a byte order mark matches the charset in the content type, and
            // ContentLength counts these bytes, not characters.
            byte[] data = new UTF8Encoding(false).GetBytes(req.OuterXml);
            HttpWebRequest http = (HttpWebRequest)WebRequest.Create(Endpoint.Address.Uri);
            http.Method = "POST";
            // SOAP 1.2 carries the action as a content type parameter instead of a SOAPAction
            // header.
            http.ContentType = "application/soap+xml; charset=utf-8; action=\"" + action + "\"";
            http.ContentLength = data.Length;
            if (ClientCredentials.ClientCertificate.Certificate != null)
                http.ClientCertificates.Add(ClientCredentials.ClientCertificate.Certificate);
            using (Stream s = http.GetRequestStream())
                s.Write(data, 0, data.Length);

            HttpWebResponse resp;
            try
            {
                resp = (HttpWebResponse)http.GetResponse();
            }
            catch (WebException ex)
            {
                // An error status that still has a response (for example a 500 carrying a SOAP
                // Fault) is parsed like a normal reply and leaves the state Opened; only failures
                // with no response fault the client and rethrow.
                resp = ex.Response as HttpWebResponse;
                if (resp == null)
                {
                    state = CommunicationState.Faulted;
                    throw;
                }
            }
            XmlDocument reply = new XmlDocument();
            using (resp)
            using (Stream rs = resp.GetResponseStream())
                reply.Load(rs);

            XmlElement replyBody = null;
            // The Body is found by local name regardless of prefix; if several are present, the
            // last one wins.
            foreach (XmlNode n in reply.DocumentElement.ChildNodes)
                if (n is XmlElement && n.LocalName == "Body")
                    replyBody = (XmlElement)n;
            // Text and whitespace nodes are skipped, so the payload is the first element child of
            // Body.
            XmlElement payload = null;
            if (replyBody != null)
                foreach (XmlNode n in replyBody.ChildNodes)
                    if (n is XmlElement)
                    {
                        payload = (XmlElement)n;
                        break;
                    }
            if (payload == null)
                throw new CommunicationException("Пустой ответ веб-сервиса " + Endpoint.Address.Uri);
            if (payload.LocalName == "Fault")
            {
                // Tries the SOAP 1.2 reason Text, then SOAP 1.1 faultstring, and falls back to all
                // the text of the fault.
                XmlNode reason = text(payload, "Text") ?? text(payload, "faultstring");
                throw new FaultException(reason == null ? payload.InnerText : reason.InnerText);
            }
            return payload;
        }

        /// <summary>
        /// Первый вложенный элемент с данным локальным именем (в любом пространстве имен)
        /// </summary>
        protected static XmlElement text(XmlElement parent, string localName)
        {
            // Searches all descendants in document order, excluding parent itself, so a deeper
            // element with the same local name wins over a later shallow one.
            foreach (XmlNode n in parent.GetElementsByTagName("*"))
                if (n.LocalName == localName)
                    return (XmlElement)n;
            return null;
        }

        protected static string value(XmlElement parent, string localName)
        {
            XmlElement e = text(parent, localName);
            // Returns null when the element is missing and an empty string when it is present but
            // empty.
            return e == null ? null : e.InnerText;
        }

        protected static XmlElement add(XmlElement parent, string ns, string name, string value)
        {
            // Created without a prefix, so the element carries ns as its default namespace; a null
            // value leaves it empty, which callers use for container elements.
            XmlElement e = parent.OwnerDocument.CreateElement(name, ns);
            if (value != null)
                e.InnerText = value;
            parent.AppendChild(e);
            return e;
        }
    }
}
