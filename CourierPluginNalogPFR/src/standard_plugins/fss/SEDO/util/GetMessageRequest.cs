/*
 * Requests one message by uuid and decodes the reply. The request needs mailInfo set first: its
 * uuid goes into the body and its interactionType into the header. The response parses the result
 * node as an FSSMailInfo and takes the message text as the content.
 */
using System;
using System.Xml;
using MelveLin.util;
using Courier.NET.DB;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.util
{
	public class FSSGetMessageRequest : FSSEDORequestBase
	{
		public FSSMailListInfo.FSSMailInfo mailInfo;

		public FSSGetMessageRequest(CourierAbonent currentAccount) : base(currentAccount)
		{
			SoapMethodName = "getMessageRequest";
			InteractionType = "2";
			MessageType = "";
		}

		protected override void generateSOAPDataExtra(XmlNode reqNode)
		{
			XmlUtil.AppendNodeWithNamespace(reqNode, "uuid", "", mailInfo.uuid);
			// Replaces the constructor's default of 2 with the message's own type, which
			// generateExtraHeaders writes.
			InteractionType = mailInfo.interactionType;
			base.generateSOAPDataExtra(reqNode);
		}
		protected override void generateExtraHeaders(XmlElement requestNode)
		{
			XmlUtil.AppendNodeWithNamespace(requestNode, "interactionType", "", InteractionType);
		}

	}

	public class FSSGetMessageResponse : FSSEDOResponseBase
	{
		public FSSMailListInfo.FSSMailInfo MailInfo { get; set; }
		public Byte[] Content { get; set; }
		public FSSGetMessageResponse(string soap) : base(soap) { }
		protected override void parseData()
		{
			var nodeResult = xmlDoc.GetElementsByTagName("result", "*");
			if (nodeResult == null || nodeResult.Count == 0)
			{
				throw new System.Exception(parseErrors("В ответе не обнаружен тэг result (скорее всего, сервер вернул ошибку)"));
			}
			var parent = nodeResult[0];

			MailInfo = new FSSMailListInfo.FSSMailInfo(parent);

			var nodein = XmlUtil.getFirstSubnodeByTagLocalName(parent, "message");

			var msg = nodein.InnerText;

			// Text that starts with an XML declaration is kept as UTF-8 bytes; anything else is
			// base64-decoded.
			if (msg.StartsWith("<?xml"))
			{
				Content = System.Text.Encoding.UTF8.GetBytes(msg);
			}
			else
			{
				Content = System.Convert.FromBase64String(msg);
			}
		}
	}
}
