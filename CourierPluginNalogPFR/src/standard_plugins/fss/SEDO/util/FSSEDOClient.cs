using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.fss.GOST;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.util
{
	/// <summary>
	/// Клиент веб-сервиса СЭДО СФР: SOAP-запросы (getCntMessageRequest, getMessageRequest, putMessageRequest)
	/// формируются и подписываются ЭП страхователя (WS-Security, ГОСТ), отправляются POST-ом на адрес шлюза.
	/// </summary>
	public class FSSEDOClient
	{
		public enum EDOVersions { V10, V20 }

		public const string DEFAULT_URL = "";

		public string ServiceUrl { get; private set; }
		public CourierAbonent Account { get; private set; }
		public EDOVersions Version { get; private set; }

		/// <summary>
		/// GUID МЧД представителя: ссылка на нее подписывается вместе с телом запроса
		/// </summary>
		public string DoverGUID { get; set; }

		/// <summary>
		/// Только проверка ящика (или формирование конфигурации): без вопросов пользователю
		/// </summary>
		private readonly bool silent;
		private X509Certificate2 clientCert;

		public FSSEDOClient(string url, CourierAbonent account, EDOVersions version, bool silent)
		{
			ServiceUrl = url;
			Account = account;
			Version = version;
			this.silent = silent;
		}

		public static string getSEDOGateway()
		{
			return CourierEngine.Instance.getSetting("FSS", "FSSSEDOGateway", DEFAULT_URL);
		}

		/// <summary>
		/// Сертификат подписи запросов: личный сертификат учетной записи с правом СЭДО (или с правом подписи)
		/// </summary>
		private X509Certificate2 getClientCert()
		{
			if (clientCert == null)
				clientCert = FSSGOSTUtil.findClientCert(Account, SignFSSDocPlugin.FSS_SEDO_FLAGS, "СЭДО");
			return clientCert;
		}

		private XmlDocument sign(FSSEDORequestBase request, XmlDocument data)
		{
			request.Objects = FSSEDODoverUtil.generateDoverObjectXml(DoverGUID);
			return request.generateSignedXml(data, getClientCert());
		}

		/// <summary>
		/// POST SOAP-сообщения на шлюз; возвращает текст ответа (в т.ч. SOAP Fault с кодом 500)
		/// </summary>
		private string post(XmlDocument soap)
		{
			if (string.IsNullOrEmpty(ServiceUrl))
				throw new Exception("В настройках не введен URL сервиса СЭДО СФР!");
			return FSSSOAPBase.post(ServiceUrl, soap, "", "СЭДО");
		}

		/// <summary>
		/// Список сообщений, ожидающих получения, по типу взаимодействия
		/// </summary>
		public FSSGetCntMessageResponse getCntMessages(string interactionType)
		{
			FSSGetCntMessageRequest request = new FSSGetCntMessageRequest(Account);
			request.InteractionType = interactionType;
			XmlDocument soap = sign(request, request.generateSOAPData());
			return new FSSGetCntMessageResponse(post(soap));
		}

		/// <summary>
		/// Получение сообщения по элементу списка
		/// </summary>
		public FSSGetMessageResponse getMessage(FSSMailListInfo.FSSMailInfo mailInfo)
		{
			FSSGetMessageRequest request = new FSSGetMessageRequest(Account);
			request.mailInfo = mailInfo;
			XmlDocument soap = sign(request, request.generateSOAPData());
			return new FSSGetMessageResponse(post(soap));
		}

		/// <summary>
		/// Отправка сообщения: содержимое документа кладется в putMessageRequest, запрос подписывается;
		/// в debugInfo - запрос до и после подписи и подписи
		/// </summary>
		public FSSEDOPutMessageResponse putMessage(byte[] content, string interactionType, string messageType, out FSSEDOSoapDebugInfo debugInfo)
		{
			FSSEDOPutMessageRequest request = new FSSEDOPutMessageRequest(Account);
			if (!string.IsNullOrEmpty(interactionType))
				request.InteractionType = interactionType;
			request.MessageType = messageType;
			request.MsgContent = content;
			XmlDocument data = request.generateSOAPData();
			debugInfo = new FSSEDOSoapDebugInfo();
			debugInfo.SoapContent = Encoding.UTF8.GetBytes(data.OuterXml);
			XmlDocument soap = sign(request, data);
			debugInfo.SoapSignedContent = Encoding.UTF8.GetBytes(soap.OuterXml);
			debugInfo.Signatures = request.signatures;
			return new FSSEDOPutMessageResponse(post(soap));
		}
	}
}
