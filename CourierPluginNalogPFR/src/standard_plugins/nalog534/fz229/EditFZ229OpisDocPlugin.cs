/*
 * Builds extra preview XML for one document. It looks up the document's related ON_DOCNPNO_
 * attachments that are not purged or deleted, and writes each attachment's states, readable state
 * and headers under an Opisi node. It then adds totals of scanned-document counts and byte sizes,
 * both overall and for the attachments that were sent and accepted.
 */
using System;
using System.Linq;
using Courier.NET.DB;
using MelveLin.util;
using System.Xml;
using Courier.NET;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.fz229
{
	/// <summary>
	/// Формирование слепка исходящей описи для ON\DOCNPNO
	/// </summary>
	public class EditFZ229OpisDocPlugin : EditDocPlugin534Base
	{
		protected override void init()
		{
			base.init();
			docType = "NALOG534IN";
			code = "10_01";
		}

		protected override void addExtraFieldsToPreviewXml(XmlDocument doc)
		{
			base.addExtraFieldsToPreviewXml(doc);

			// Selects attachments whose DOC_REL_DOC_ID is this document and whose sender is this
			// document's receiver, ordered by DOC_ID.
			var attachments = CourierDocument.getAll<CourierDocument>
				("DOC_REL_DOC_ID=@param1 AND DOC_SENDER_ABN_ID=@param2" +
				" AND DOC_PURGED=0 AND DOC_FILENAME LIKE 'ON_DOCNPNO_%' AND DOC_STATE<>'DELETED'", "DOC_ID", document.Id, document.receiverAbnId);

			XmlElement rootOpisi = doc.DocumentElement.AppendNode("Opisi");
			int totalScanDoc = 0;
			long totalScanSize = 0;
			int totalScanDocAccepted = 0;
			int totalOpisAccepted = 0;
			long totalScanSizeAccepted = 0;
			foreach (var attachment in attachments)
			{
				XmlElement rootOpis = rootOpisi.AppendNode("Opis", attachment.filename);
				rootOpis.setAttrValue("State", attachment.state);
				rootOpis.setAttrValue("ExtState", attachment.extState);
				rootOpis.setAttrValue("ReadableState", VerboseExtDocStatePlugin.verboseExtState(attachment));
				var headers = attachment.getHeaders();

				var headersNode = rootOpis.AppendNode("Headers");
				// An attachment counts as accepted only when state is SENT and extState is
				// ACCEPTED, and only accepted attachments add to the Accepted totals and to
				// TotalAcceptedOpisCount.
				bool isAccepted = (attachment.state == "SENT" && attachment.extState == "ACCEPTED");
				if (isAccepted) totalOpisAccepted++;
				foreach (var header in headers.Keys)
					headersNode.setAttrValue(header, headers[header]);

				// Определяем сумму кол-ва вложенных в опись бумажн. док-в (по виду как они приняты/отправлены НО)
				string val = null;
				// A missing header or a value that does not parse as int adds nothing, so values
				// "3", "abc" and "2" give TotalScanDocCount 5.
				if (headers.TryGetValue("ВсегоСканДок", out val))
				{
					int cnt;
					if (int.TryParse(val, out cnt))
					{
						totalScanDoc += cnt;
						if (isAccepted) totalScanDocAccepted += cnt;
					}
				}
				if (headers.TryGetValue("ВсегоСканДокБайт", out val))
				{
					int cnt;
					if (int.TryParse(val, out cnt))
					{
						totalScanSize += cnt;
						if (isAccepted) totalScanSizeAccepted += cnt;
					}
				}
			}
			rootOpisi.setAttrValue("TotalScanDocCount", totalScanDoc.ToString());
			rootOpisi.setAttrValue("TotalScanDocSize", totalScanSize.ToString());
			rootOpisi.setAttrValue("TotalScanDocSizeS", TextUtils.verboseFileSize(totalScanSize));

			rootOpisi.setAttrValue("TotalScanDocAcceptedCount", totalScanDocAccepted.ToString());
			rootOpisi.setAttrValue("TotalScanDocAcceptedSizeS", TextUtils.verboseFileSize(totalScanSizeAccepted));

			// Counts every returned attachment, including those without scan headers.
			rootOpisi.setAttrValue("TotalOpisCount", attachments.Count().ToString());
			rootOpisi.setAttrValue("TotalAcceptedOpisCount", totalOpisAccepted.ToString());
		}
	}
}
