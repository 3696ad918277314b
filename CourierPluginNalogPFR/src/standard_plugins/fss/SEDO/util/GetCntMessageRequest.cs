/*
 * Builds the getCntMessageRequest SOAP call, which sends only an interactionType header of 2, and
 * parses its reply. The first result element in any namespace becomes an FSSMailListInfo; a reply
 * without one throws with a message built by parseErrors.
 */
using System.Xml;
using MelveLin.util;
using Courier.NET.DB;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.util
{
	public class FSSGetCntMessageRequest : FSSEDORequestBase
	{
		public FSSGetCntMessageRequest(CourierAbonent currentAccount):base(currentAccount)
		{
			SoapMethodName = "getCntMessageRequest";
			InteractionType = "2";
			MessageType = "";
		}

		protected override void generateExtraHeaders(XmlElement requestNode)
		{
			XmlUtil.AppendNodeWithNamespace(requestNode, "interactionType", "", InteractionType);
		}
	}

	public class FSSGetCntMessageResponse : FSSEDOResponseBase
	{
		public FSSMailListInfo msgList { get; set; }
		public FSSGetCntMessageResponse(string soap) : base(soap) { }
		protected override void parseData()
		{
			var nodeResult = xmlDoc.GetElementsByTagName("result", "*");
			if (nodeResult == null || nodeResult.Count == 0)
			{
				throw new System.Exception(parseErrors("В ответе не обнаружен тэг result (скорее всего, сервер вернул ошибку)"));
			}
			// FSSMailListInfo needs a messageCount node inside this result node.
			msgList = new FSSMailListInfo(nodeResult[0]);
		}
	}
}
