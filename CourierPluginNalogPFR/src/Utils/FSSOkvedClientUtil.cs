/*
 * Builds one shared WCF client for the OKVED confirmation service and sends confirmation requests
 * through it. confirmOkved calls initClient, which reads the gateway URL from settings, rebuilds
 * the static client when needed with certificate-based message security over HTTPS, and then calls
 * setProxy. setProxy may replace the binding with a proxy-aware custom binding and attach proxy
 * user credentials. The client, channel, cached thumbprint and proxy login are static fields
 * shared by every instance, while ClientCert belongs to each instance and must be assigned before
 * the first request.
 */
using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel.Channels;
using System.Xml.Serialization;
using Courier.NET.DB;
using MelveLin.transport;
using Courier.NET.engine;
using Courier.NET.GUI;
using CourierNETLib;
using CourierNETLib.Properties;
using CourierPluginNalogPFR.FSSOkved;
using MelveLin.GUI;
using MelveLin.util;
using System.ServiceModel;
using Courier.NET.updates;
using Courier.NET;
using System.Linq;
using MelveLin.engine;

namespace CourierPluginNalogPFR.Utils
{
    /// <summary>
    /// Утилиты для работы с сервисом проекта ОКВЭД - подтверждение ОКВЭД
    /// </summary>
    public class FSSOkvedClientUtil
    {
        public const string DEFAULT_URL = "";

        /// <summary>
        /// Client and channel are static, so every instance shares one connection and reuses it
        /// until it faults, closes or a different client certificate is needed.
        /// </summary>
        private static OkvedConfirmOpenServiceClient client = null;
        private static OkvedConfirmOpenServiceChannel channel = null;
        private static string proxyLogin = "";
        private static string clientThumbprint = null;

        /// <summary>
        /// Must be set before confirmOkved is called. Its thumbprint selects the certificate from
        /// the current user's personal store and is compared with the cached thumbprint, so a null
        /// value makes initClient throw.
        /// </summary>
        public X509Certificate2 ClientCert;

        public X509Certificate2 FSSCert;

        /// <summary>
        /// Rebuilds the client only when it is missing, faulted, closing, closed or set up with
        /// another certificate; otherwise the open client is reused.
        /// </summary>
        private void initClient()
        {
            string filePath = getServiceUrl();
            // An unset URL stops the call here, before the shared client is created or touched.
            if (string.IsNullOrEmpty(filePath))
                throw new Exception("В настройках не введен URL портала СФР ОКВЭД!");
            RennefenLogger.info("URL сервиса ОКВЭД [OkvedConfirmOpenServiceClient]: " + filePath);
            //init client
            if (client == null || (client.State == CommunicationState.Faulted) || client.State == CommunicationState.Closing || client.State == CommunicationState.Closed || clientThumbprint != ClientCert.Thumbprint)
            {
                GenericArmGUI.getInstance().setProxySettings();
                client = new OkvedConfirmOpenServiceClient("OkvedConfirmOpenServicePort", filePath);
                client.ClientCredentials.ClientCertificate.SetCertificate(
                   StoreLocation.CurrentUser,
                  StoreName.My,
                  X509FindType.FindByThumbprint,
                     ClientCert.Thumbprint);
                // The thumbprint is cached right after the certificate is set, so a later call
                // with the same certificate skips this block and keeps the open client.
                clientThumbprint = ClientCert.Thumbprint;
                // A new client makes the old factory's channel useless, so the channel is cleared
                // and then recreated below from the new client.
                channel = null;
                // The endpoint named OkvedConfirmOpenServicePort must be configured with a
                // WSHttpBinding. For any other binding this cast yields null and the next line
                // throws.
                WSHttpBinding binding = client.Endpoint.Binding as WSHttpBinding;
                binding.Security.Mode = SecurityMode.TransportWithMessageCredential;
                binding.Security.Message.ClientCredentialType = MessageCredentialType.Certificate;
                // setProxy works on the static client, so it must run after the client has been
                // assigned and its security set.
                setProxy();
            }
            //connect to service
            if (client.State != CommunicationState.Opened) client.Open();
            //get channel
            if (channel == null)
                channel = client.ChannelFactory.CreateChannel() as OkvedConfirmOpenServiceChannel;
            var expect100Continue =
                CourierEngine.Instance.getBoolSetting("FSS", "WSExpect100", true);
            // When the FSS/WSExpect100 setting is false, the service point for this URL stops
            // sending the Expect: 100-continue header. When the setting is true, nothing here
            // resets it.
            if (!expect100Continue)
            {
                var uri = new Uri(filePath);
                var point = ServicePointManager.FindServicePoint(uri);
                point.Expect100Continue = false;
            }
        }

        /// <summary>
        /// Отправляет запрос к подтверждению ОКВЭД
        /// </summary>
        /// <param name="req">запрос</param>
        /// <returns>транспортный идентификатор из ответа</returns>
        public string confirmOkved(OKVEDConfirmationRequestType req)
        {

            // Every call passes through initClient, so the first call builds and opens the shared
            // client and later calls reuse it.
            this.initClient();
            baseResponse resp = client.confirmOkved(req);
            return resp.transportId;
        }

        public static string getServiceUrl()
        {
            // Returns the FSS/FSSOKVEDGateway setting. initClient rejects a null or empty result.
            return CourierEngine.Instance.getSetting("FSS", "FSSOKVEDGateway", DEFAULT_URL);
        }

        public static void setProxy()
        {
            CourierEngine courierEngine = CourierEngine.Instance;

            // The general updater proxy setup always runs. The binding and credential changes
            // below need all of these: advanced proxy config on, proxy use on, and a proxy address
            // that is neither empty nor SYSTEM.
            UpdatesLoader.setProxySettings();

            //Выставление настроек прокси
            if (courierEngine.getBoolSetting("OnlineService", "AdvancedProxyConfig", false))
            {
                bool useProxy = courierEngine.getBoolSetting("Updater", "UseProxy", false);
                string proxyAdd = courierEngine.getSetting("Updater", "Proxy", "");
                if (useProxy && proxyAdd != "" && proxyAdd != "SYSTEM")
                {
                    try
                    {
                        // The elements are edited on a custom copy of the binding, which is then
                        // put back on the client below.
                        CustomBinding custom = new CustomBinding(client.Endpoint.Binding);
                        // Uses the first HTTP transport element of the copied binding, or adds a
                        // new one when there is none, and points it at the configured proxy
                        // instead of the default system proxy.
                        HttpTransportBindingElement tb = (HttpTransportBindingElement)custom.Elements.Where(el => el is HttpTransportBindingElement).FirstOrDefault();
                        if (tb != null)
                        {
                            tb.UseDefaultWebProxy = false;
                            tb.ProxyAddress = new Uri(proxyAdd);
                        }
                        else
                        {
                            tb = new HttpTransportBindingElement() { UseDefaultWebProxy = false, ProxyAddress = new Uri(proxyAdd) };
                            custom.Elements.Add(tb);
                        }
                        tb.KeepAliveEnabled = true;
                        tb.AllowCookies = true;
                        tb.MaxReceivedMessageSize = 100000000; //Максимальный размер квитанции
                        client.Endpoint.Binding = custom;
                    }
                    catch (Exception ex)
                    {
                        // A failure here, such as a proxy address that new Uri cannot parse, is
                        // only logged. The client keeps its previous binding, and the credential
                        // setup below still runs.
                        RennefenLogger.warn("Ошибка при попытке автоматической настройки привязки сервиса ФCС к прокси: " + ex.Message);
                    }

                    proxyLogin = Settings.Default.WebProxyLogin;
                    if (!string.IsNullOrEmpty(proxyLogin))
                    {
                        // The shared FnsNboChecker.proxyPwd is decoded from the saved setting
                        // while it is empty. Once it holds a value, askForProxyPassword is called
                        // instead, and it can change both the login and the password by reference.
                        if (string.IsNullOrEmpty(FnsNboChecker.proxyPwd))
                        {
                            FnsNboChecker.proxyPwd = DBLoginForm.decodeStoredPassword(Settings.Default.WebProxyPwd);
                        }
                        else
                        {
                            bool saveUsrPwd = true;
                            UpdatesLoader.askForProxyPassword(ref proxyLogin, ref saveUsrPwd, ref FnsNboChecker.proxyPwd);
                        }

                        client.ClientCredentials.UserName.UserName = proxyLogin;
                        client.ClientCredentials.UserName.Password = FnsNboChecker.proxyPwd;

                        // The same login and password go on both the client credentials and the
                        // channel factory credentials, and the factory allows interactive
                        // credential prompts.
                        client.ChannelFactory.Credentials.UserName.UserName = proxyLogin;
                        client.ChannelFactory.Credentials.UserName.Password = FnsNboChecker.proxyPwd;
                        client.ChannelFactory.Credentials.SupportInteractive = true;
                    }
                }
            }
        }
    }
}
