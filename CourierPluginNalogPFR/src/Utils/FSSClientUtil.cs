/*
 * Two WCF client helpers upload files to a social insurance fund portal and fetch processing
 * records by external ID: FSS4ClientUtil talks to an endpoint read from the "FSS4Gateway" setting,
 * and FSSClientUtil to one read from "FSSGateway". Each class keeps one static client shared by
 * all its instances. initClient rebuilds that client when it is missing or unusable, applies proxy
 * settings through setProxy, and opens it. Each public call then runs one service operation and
 * calls close, which drops the static reference so the next call builds a fresh client.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using CourierPluginNalogPFR.FSS;
using MelveLin.GUI;
using MelveLin.util;
using CourierNETLib.Properties;
using System.Net;
using System.Windows.Forms;
using MelveLin.engine;
using Courier.NET;
using Courier.NET.engine;
using Courier.NET.updates;

namespace CourierPluginNalogPFR.Utils
{
    //класс для работы с сервисом отправки файлов на портал и получения протоколов
    public class FSS4ClientUtil
    {
        /// <summary>
        /// Shared by every FSS4ClientUtil instance; replaced by initClient when null, Faulted,
        /// Closing or Closed, and set to null by close after a successful Close.
        /// </summary>
        private static FSS4.ExtServiceClient client = null;
        /// <summary>
        /// Reset to null whenever the client is replaced, so a channel from an old factory is never
        /// kept alongside a new client.
        /// </summary>
        private static FSS4.IExtService channel = null;
        /// <summary>
        /// Overwritten by setProxy from the stored web proxy login on each proxy configuration.
        /// </summary>
        private static string proxyLogin = "";
        public const string DEFAULT_URL = "";

        //инициализация клиента, обновление настроек, если они поменялись
        private static void initClient()
        {
            // A missing or empty URL makes initClient throw before any client is built.
            string url = getServiceUrl();

            if (string.IsNullOrEmpty(url)) throw new Exception("В настройках не введен URL портала СФР!");
            RennefenLogger.info("URL сервиса Формы 4 [FSS4Gateway]: " + url);
            // A client in Created or Opening state is kept; only a missing or dead one is rebuilt,
            // and setProxy runs only on rebuild because it edits this new client's binding.
            if (client == null || (client.State == CommunicationState.Faulted || client.State == CommunicationState.Closing || client.State == CommunicationState.Closed))
            {
                GenericArmGUI.getInstance().setProxySettings();
                // The endpoint configuration name selects the binding from application config, and
                // the URL overrides its address.
                client = new FSS4.ExtServiceClient("CustomBinding_IExtService", url);
                channel = null;
                setProxy();
            }
            // Skips Open when close found the client not Opened and so kept the reference, which
            // lets a reused client continue.
            if (client.State != CommunicationState.Opened)
                client.Open();
            if (channel == null)
                channel = client.ChannelFactory.CreateChannel();

            // When the setting is true, nothing here changes the service point, so an earlier
            // false setting for the same host stays in effect.
            bool wsExpect100 = CourierEngine.Instance.getBoolSetting("FSS", "WSExpect100", true);
            if (!wsExpect100)
            {
                //Отключает Expect 100-continue,
                // для исключения таймаута
                // - при работе с определёнными настройками WebProxy
                Uri uri = new Uri(url);
                // The service point is shared per host for the whole process, so turning off
                // Expect 100-continue here also affects other HTTP requests to that host.
                ServicePoint svcPoint = ServicePointManager.FindServicePoint(uri);
                svcPoint.Expect100Continue = false;
            }
        }

        public static string getServiceUrl()
        {
            // The portal URL is read again on every initClient, but an existing live client keeps
            // the address it was built with.
            return CourierEngine.Instance.getSetting("FSS", "FSS4Gateway", DEFAULT_URL);
        }

        /// <summary>
        /// Returns the portal's external ID for the upload, which getTicket takes later to fetch
        /// the processing record.
        /// </summary>
        public string sendFile(string filename, byte[] content, string paUUID)
        {
            // initClient runs before the try, so its exceptions propagate unwrapped and close is
            // not called for them.
            initClient();
            try
            {
                if (!string.IsNullOrEmpty(paUUID))
                {
                    RennefenLogger.infoDevMode("UUID доверенности: " + paUUID);
                }
                // An empty or null paUUID sends a plain upload; otherwise the power-of-attorney
                // variant carries the UUID.
                FSS4.UploadResult res = string.IsNullOrEmpty(paUUID) ? client.SendFile(content, filename) : client.SendFilePa(content, filename, paUUID);
                return res.ExtID;
            }
            catch (FaultException<FSS4.ExtServiceException> ex)
            {
                // Only service faults with an ExtServiceException detail are rewrapped with
                // readable text; any other exception passes through unchanged, and finally still
                // closes.
                throw new Exception("Ошибка отправки файла на портал: " + getReadableFSSError(ex));
            }
            finally
            {
                close();
            }
        }

        /// <summary>
        /// Builds a message from the fault text, the detail's inner exception and the action and
        /// code. For example, message "Bad file" with detail InnerException "size" yields "Bad file
        /// : size (" followed by the action, a space, the code text and ")".
        /// </summary>
        private string getReadableFSSError(FaultException<FSS4.ExtServiceException> ex)
        {
            FSS4.ExtServiceException msg = ex.Detail;
            // A fault message ending in "Reason" is dropped, leaving only the detail text.
            string innerMessageRead = ex.Message.EndsWith("Reason") ? "" : ex.Message;

            if (msg != null)
            {
                if (innerMessageRead != "") innerMessageRead += " : ";
                // The separator is added only when some message text precedes the detail.
                innerMessageRead += msg.InnerException;
            }

            // Code is null-conditional, so a fault without a code leaves only the action inside
            // the parentheses.
            return innerMessageRead + " (" + ex.Action + " " + ex.Code?.ToString() + ")";
        }

        public FSS4.UPLOADS getTicket(string extID)
        {
            try
            {
                // Unlike sendFile, initClient is inside the try here, so close still runs if
                // initialisation fails.
                initClient();
                FSS4.UPLOADS res = client.UploadGetByExtID(extID);
                return res;
            }
            catch (FaultException<FSS4.ExtServiceException> ex)
            {
                throw new Exception("Ошибка получения протокола: " + getReadableFSSError(ex) + ", идентификатор: " + extID);
            }
            finally
            {
                close();
            }
        }

        /// <summary>
        /// Any exception from the state check or Close, including one from a null client, is
        /// swallowed, so close can be called repeatedly. A client that is not Opened keeps its
        /// reference, and initClient later replaces it if it is Faulted or Closed.
        /// </summary>
        public void close()
        {
            try
            {
                if (client.State == CommunicationState.Opened)
                {
                    client.Close();
                    client = null;
                    channel = null;
                }
            }
            catch { }
        }

        //добавляем в биндинг настройки прокси
        public static void setProxy()
        {
            // Static method that reads the static client, so initClient calls it right after
            // creating the client.
            CourierEngine eng = CourierEngine.Instance;
            UpdatesLoader.setProxySettings();
            // Explicit proxy binding is applied only when the advanced proxy option is on, a proxy
            // is enabled, and its address is neither empty nor "SYSTEM".
            if (eng.getBoolSetting("OnlineService", "AdvancedProxyConfig", false))
            {
                bool useProxy = eng.getBoolSetting("Updater", "UseProxy", false);
                string proxy = eng.getSetting("Updater", "Proxy", "");
                if (useProxy && proxy != "" && proxy != "SYSTEM")
                {
                    try
                    {
                        // Finds the HTTP transport element in the custom binding; if the binding
                        // is not a CustomBinding, the cast throws and the warning below is logged.
                        HttpTransportBindingElement htpbe = (HttpTransportBindingElement)((CustomBinding)client.Endpoint.Binding).Elements.Where(el => el is HttpTransportBindingElement).FirstOrDefault();
                        if (htpbe != null)
                        {
                            htpbe.UseDefaultWebProxy = false;
                            htpbe.ProxyAddress = new Uri(proxy);
                        }
                        else
                        {
                            htpbe = new HttpTransportBindingElement();
                            htpbe.UseDefaultWebProxy = false;
                            htpbe.ProxyAddress = new Uri(proxy);
                            ((CustomBinding)client.Endpoint.Binding).Elements.Add(htpbe);
                        }
                        // These options apply whether the transport element was found or added.
                        htpbe.KeepAliveEnabled = true;
                        htpbe.AllowCookies = true;
                        // Maximum received message size of 100,000,000 bytes.
                        htpbe.MaxReceivedMessageSize = 100000000;
                    }
                    catch (Exception ex)
                    {
                        RennefenLogger.warn("Ошибка при попытке автоматической настройки привязки сервиса ФCС4 к прокси: " + ex.Message);
                    }
                    //при необходимости вводим логин и пароль для подключения
                    proxyLogin = Settings.Default.WebProxyLogin;
                    // Credentials are set only when a proxy login is stored.
                    if (!string.IsNullOrEmpty(proxyLogin))
                    {
                        // With no password in memory, it is decoded from settings. Once one is
                        // held, the user is asked through UpdatesLoader.askForProxyPassword, which
                        // gets the login and password by reference and may replace them.
                        if (string.IsNullOrEmpty(FnsNboChecker.proxyPwd))
                            FnsNboChecker.proxyPwd = DBLoginForm.decodePassword(Settings.Default.WebProxyPwd);
                        else
                        {
                            bool passwordSaved = true;
                            UpdatesLoader.askForProxyPassword(ref proxyLogin, ref passwordSaved, ref FnsNboChecker.proxyPwd);
                        }
                        // The same login and password go to both the client's credentials and its
                        // channel factory's credentials.
                        client.ClientCredentials.UserName.UserName = proxyLogin;
                        client.ClientCredentials.UserName.Password = FnsNboChecker.proxyPwd;
                        client.ChannelFactory.Credentials.UserName.UserName = proxyLogin;
                        client.ChannelFactory.Credentials.UserName.Password = FnsNboChecker.proxyPwd;
                        // SupportInteractive lets the channel factory prompt for credentials
                        // interactively.
                        client.ChannelFactory.Credentials.SupportInteractive = true;
                    }
                }
            }
 
        }
    }

    //класс для работы с сервисом отправки файлов на портал и получения протоколов
    public class FSSClientUtil
    {
        /// <summary>
        /// Shared by every FSSClientUtil instance, with the same lifecycle as FSS4ClientUtil's
        /// client.
        /// </summary>
        private static GatewayServiceClient client = null;
        private static IGatewayService channel = null;
        private static string proxyLogin = "";
        /// <summary>
        /// Used when the "FSSGateway" setting is absent.
        /// </summary>
        public const string DEFAULT_URL = "http://docs.fss.ru/ExtService/GatewayService.svc";

        //инициализация клиента, обновление настроек, если они поменялись
        private void initClient()
        {
            // No empty-URL check here: an empty setting reaches the client constructor as is.
            string url = getServiceUrl();
            RennefenLogger.info("URL сервиса Формы 4а, РЛН [FSSGateway]: " + url);
            // Same rebuild rule as FSS4ClientUtil: only a missing, Faulted, Closing or Closed
            // client is replaced, followed by setProxy.
            if (client == null || (client.State == CommunicationState.Faulted || client.State == CommunicationState.Closing || client.State == CommunicationState.Closed))
            {
                GenericArmGUI.getInstance().setProxySettings();
                client = new GatewayServiceClient("CustomBinding_IGatewayService", url);
                channel = null;
                setProxy();
            }
            if (client.State != CommunicationState.Opened)
                client.Open();
            if (channel == null)
                channel = client.ChannelFactory.CreateChannel();

            bool wsExpect100 = CourierEngine.Instance.getBoolSetting("FSS", "WSExpect100", true);
            if (!wsExpect100)
            {
                //Отключает Expect 100-continue,
                // для исключения таймаута
                // - при работе с определёнными настройками WebProxy
                Uri uri = new Uri(url);
                ServicePoint svcPoint = ServicePointManager.FindServicePoint(uri);
                svcPoint.Expect100Continue = false;
            }
        }

        public static string getServiceUrl()
        {
            return CourierEngine.Instance.getSetting("FSS", "FSSGateway", DEFAULT_URL);
        }

        /// <summary>
        /// Service faults are not rewrapped here; any exception from the call reaches the caller as
        /// thrown.
        /// </summary>
        public string sendFile(string filename, byte[] content, string paUUID)
        {
            initClient();
            if (!string.IsNullOrEmpty(paUUID))
            {
                RennefenLogger.infoDevMode("UUID доверенности: " + paUUID);
            }
            // An empty or null paUUID picks the plain upload, otherwise the power-of-attorney
            // variant.
            UploadResult res = string.IsNullOrEmpty(paUUID) ? client.SendFile(content, filename) : client.SendFilePa(content, filename, paUUID);
            // close runs only after a successful call. If SendFile throws, the client stays as is
            // and the next initClient reuses it or rebuilds it depending on its state.
            close();
            return res.ExtID;
        }

        /// <summary>
        /// Fetches the processing record for an external ID from sendFile; like sendFile, it closes
        /// only after a successful call.
        /// </summary>
        public UPLOADS getTicket(string extID)
        {
            initClient();
            UPLOADS res = client.UploadGetByExtID(extID);
            close();
            return res;
        }

        public void close()
        {
            try
            {
                // Only an Opened client is closed and dropped; any exception, including one from a
                // null client, is swallowed.
                if (client.State == CommunicationState.Opened)
                {
                    client.Close();
                    client = null;
                    channel = null;
                }
            }
            catch { }
        }

        //добавляем в биндинг настройки прокси
        public static void setProxy()
        {
            // Mirrors FSS4ClientUtil.setProxy but edits this class's static client, so it must
            // follow client creation.
            CourierEngine eng = CourierEngine.Instance;
            UpdatesLoader.setProxySettings();
            if (eng.getBoolSetting("OnlineService", "AdvancedProxyConfig", false))
            {
                bool useProxy = eng.getBoolSetting("Updater", "UseProxy", false);
                string proxy = eng.getSetting("Updater", "Proxy", "");
                if (useProxy && proxy != "" && proxy != "SYSTEM")
                {
                    try
                    {
                        // Finds the HTTP transport element, or adds one below, and sets it to the
                        // configured proxy instead of the default web proxy.
                        HttpTransportBindingElement htpbe = (HttpTransportBindingElement)((CustomBinding)client.Endpoint.Binding).Elements.Where(el => el is HttpTransportBindingElement).FirstOrDefault();
                        if (htpbe != null)
                        {
                            htpbe.UseDefaultWebProxy = false;
                            htpbe.ProxyAddress = new Uri(proxy);
                        }
                        else
                        {
                            htpbe = new HttpTransportBindingElement();
                            htpbe.UseDefaultWebProxy = false;
                            htpbe.ProxyAddress = new Uri(proxy);
                            ((CustomBinding)client.Endpoint.Binding).Elements.Add(htpbe);
                        }
                        htpbe.KeepAliveEnabled = true;
                        htpbe.AllowCookies = true;
                        htpbe.MaxReceivedMessageSize = 100000000;
                    }
                    catch (Exception ex)
                    {
                        RennefenLogger.warn("Ошибка при попытке автоматической настройки привязки сервиса ФCС к прокси: " + ex.Message);
                    }
                    //при необходимости вводим логин и пароль для подключения
                    proxyLogin = Settings.Default.WebProxyLogin;
                    if (!string.IsNullOrEmpty(proxyLogin))
                    {
                        // A password already in memory leads to the interactive prompt; an empty
                        // one is decoded from the saved settings.
                        if (string.IsNullOrEmpty(FnsNboChecker.proxyPwd))
                            FnsNboChecker.proxyPwd = DBLoginForm.decodePassword(Settings.Default.WebProxyPwd);
                        else
                        {
                            bool passwordSaved = true;
                            UpdatesLoader.askForProxyPassword(ref proxyLogin, ref passwordSaved, ref FnsNboChecker.proxyPwd);
                        }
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
