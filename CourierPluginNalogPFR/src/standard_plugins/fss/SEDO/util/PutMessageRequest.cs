/*
 * Sends MsgContent as a base64 message element through putMessageRequest, then reads back the uuid
 * from the first uuid element in any namespace of the reply. A reply without one throws.
 */
using System;
using MelveLin.util;
using Courier.NET.DB;
using System.Xml;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.util
{
	public class FSSEDOPutMessageRequest : FSSEDORequestBase
	{
		public Byte[] MsgContent;

		public FSSEDOPutMessageRequest(CourierAbonent currentAccount) : base(currentAccount)
		{
			SoapMethodName = "putMessageRequest";
			InteractionType = "2";
		}

		protected override void generateSOAPDataExtra(XmlNode reqNode)
		{
			// MsgContent must be set before the body is built.
			string msgData = Convert.ToBase64String(MsgContent);
			XmlUtil.AppendNodeWithNamespace(reqNode, "message", "", msgData);
		}

		protected override void generateExtraHeaders(XmlElement requestNode)
		{
			// Interaction type 3 or message type 202 gets the fuller header set of
			// interactionType, the organisation node and messageType; every other case uses the
			// base headers.
			if ((InteractionType == "3") || (MessageType == "202"))
			{
				XmlUtil.AppendNodeWithNamespace(requestNode, "interactionType", "", InteractionType);
				generateOrgNode(requestNode);
				XmlUtil.AppendNodeWithNamespace(requestNode, "messageType", "", MessageType);
			}
			else { base.generateExtraHeaders(requestNode); }
		}
	}

	public class FSSEDOPutMessageResponse : FSSEDOResponseBase
	{
		public string uuid;

		public FSSEDOPutMessageResponse(string soap) : base(soap) { }
		protected override void parseData()
		{
			var nodeResult = xmlDoc.GetElementsByTagName("uuid", "*");
			if ((nodeResult == null) || (nodeResult.Count == 0))
			{
				throw new Exception(parseErrors("В ответе не обнаружен тэг uuid (скорее всего, сервер вернул ошибку)"));
			}
			uuid = nodeResult[0].InnerText;
			RennefenLogger.infoDevMode("uuid=" + uuid);
		}
	}
}
