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
using CourierPluginNalogPFR.FSSELN;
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
    /// Утилиты для работы с сервисом проекта ЭЛН
    /// </summary>
    public class FSSELNClientUtil
    {
        /// <summary>
        /// An empty default means the gateway setting must be filled in, otherwise initClient
        /// throws before any connection is attempted.
        /// </summary>
        public const string DEFAULT_URL = "";

        /// <summary>
        /// Client and channel are static, so every instance shares one connection and reuses it
        /// until it faults, closes or a different client certificate is needed.
        /// </summary>
        private static FileOperationsLnClient client = null;
        private static FileOperationsLnChannel channel = null;
        private static string proxyLogin = "";
        private static string clientThumbprint = null;

        public X509Certificate2 ClientCert;

        public X509Certificate2 FSSCert;

        /// <summary>
        /// Rebuilds the client only when it is missing, faulted, closing, closed or set up with
        /// another certificate; otherwise the existing open client and channel are reused.
        /// </summary>
        private void initClient()
        {
            string filePath = getServiceUrl();
            if (string.IsNullOrEmpty(filePath))
                throw new Exception("В настройках не введен URL портала СФР ЭЛН!");
            RennefenLogger.info("URL сервиса ЭЛН [FileOperationsLnClient]: " + filePath);
            //init client
            if (client == null || (client.State == CommunicationState.Faulted) || client.State == CommunicationState.Closing || client.State == CommunicationState.Closed || clientThumbprint != ClientCert.Thumbprint)
            {
                // Global proxy settings are applied before the client is created so the new
                // endpoint picks them up.
                GenericArmGUI.getInstance().setProxySettings();
                client = new FileOperationsLnClient("FileOperationsLnPort", filePath);
                // ClientCert must be set before the first call; its thumbprint is looked up in the
                // current user's personal store.
                client.ClientCredentials.ClientCertificate.SetCertificate(
                    StoreLocation.CurrentUser,
                  StoreName.My,
                  X509FindType.FindByThumbprint,
                     ClientCert.Thumbprint);
                clientThumbprint = ClientCert.Thumbprint;
                // A new client invalidates the old channel, so it is cleared and recreated from
                // the new factory below.
                channel = null;
                // The cast assumes the "FileOperationsLnPort" endpoint is configured with a
                // WSHttpBinding; any other binding leaves this null.
                WSHttpBinding binding = client.Endpoint.Binding as WSHttpBinding;
                binding.Security.Mode = SecurityMode.TransportWithMessageCredential;
                binding.Security.Message.ClientCredentialType = MessageCredentialType.Certificate;
                // setProxy works on the static client, so it must run after the client has been
                // assigned and its binding security set.
                setProxy();
            }
            //connect to service
            if (client.State != CommunicationState.Opened) client.Open();
            //get channel
            if (channel == null)
                channel = client.ChannelFactory.CreateChannel() as FileOperationsLnChannel;
            // When the "WSExpect100" setting is false, the 100-continue handshake is switched off
            // for this URL's service point, which affects every request to that host in the
            // process.
            var expect100Continue =
                CourierEngine.Instance.getBoolSetting("FSS", "WSExpect100", true);
            if (!expect100Continue)
            {
                var uri = new Uri(filePath);
                var point = ServicePointManager.FindServicePoint(uri);
                point.Expect100Continue = false;
            }
        }

        /// <summary>
        /// Отправляет запрос к сервису получения ЭЛН
        /// </summary>
        /// <param name="regNumber">Рег номер СВ</param>
        /// <param name="elnNumber">ЭЛН</param>
        /// <param name="snils">СНИЛС</param>
        /// <returns>возвращает идентификатор запроса, статус и сообщение ответа</returns>
        public string getELNPrivateData(String regNumber, String elnNumber, String snils)
        {

            // Initialising on every call lets a faulted client be replaced before the request is
            // sent.
            this.initClient();
            FileOperationsLnUser_getLNData_Out resp = client.getPrivateLNData(regNumber, elnNumber, snils);
            return "ID=" + resp.REQUEST_ID + " статус "+ resp.STATUS+"\r\n"+resp.MESS;
        }

        public static string getServiceUrl()
        {
            return CourierEngine.Instance.getSetting("FSS", "FSSELNGateway", DEFAULT_URL);
        }

        /// <summary>
        /// Proxy settings are applied only when advanced proxy config is on and a proxy address
        /// other than "SYSTEM" is given.
        /// </summary>
        public static void setProxy()
        {
            CourierEngine courierEngine = CourierEngine.Instance;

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
                        // The binding is copied into a custom binding whose elements are changed
                        // here and which then replaces the client's binding.
                        CustomBinding customBinding = new CustomBinding(client.Endpoint.Binding);
                        HttpTransportBindingElement tb = (HttpTransportBindingElement)customBinding.Elements.Where(el => el is HttpTransportBindingElement).FirstOrDefault();
                        if (tb != null)
                        {
                            tb.UseDefaultWebProxy = false;
                            tb.ProxyAddress = new Uri(proxyAdd);
                        }
                        else
                        {
                            tb = new HttpTransportBindingElement() { UseDefaultWebProxy = false, ProxyAddress = new Uri(proxyAdd) };
                            customBinding.Elements.Add(tb);
                        }
                        tb.KeepAliveEnabled = true;
                        tb.AllowCookies = true;
                        // About 100 MB, the largest receipt the response may carry.
                        tb.MaxReceivedMessageSize = 100000000; //Максимальный размер квитанции
                        client.Endpoint.Binding = customBinding;
                    }
                    catch (Exception ex)
                    {
                        // A failure while configuring the binding is only logged, and the proxy
                        // credentials below are still applied.
                        RennefenLogger.warn("Ошибка при попытке автоматической настройки привязки сервиса ФCС к прокси: " + ex.Message);
                    }

                    proxyLogin = Settings.Default.WebProxyLogin;
                    if (!string.IsNullOrEmpty(proxyLogin))
                    {
                        // On first use the password is read from saved settings; on later calls
                        // the user is asked again, starting from the stored value.
                        if (string.IsNullOrEmpty(FnsNboChecker.proxyPwd))
                        {
                            FnsNboChecker.proxyPwd = DBLoginForm.decodeStoredPassword(Settings.Default.WebProxyPwd);
                        }
                        else
                        {
                            bool saveUsrPwd = true;
                            UpdatesLoader.askForProxyPassword(ref proxyLogin, ref saveUsrPwd, ref FnsNboChecker.proxyPwd);
                        }

                        // The credentials are set on the client and on its channel factory so both
                        // paths carry the proxy login.
                        client.ClientCredentials.UserName.UserName = proxyLogin;
                        client.ClientCredentials.UserName.Password = FnsNboChecker.proxyPwd;

                        client.ChannelFactory.Credentials.UserName.UserName = proxyLogin;
                        client.ChannelFactory.Credentials.UserName.Password = FnsNboChecker.proxyPwd;
                        client.ChannelFactory.Credentials.SupportInteractive = true;
                    }
                }
            }
        }
    }
}
