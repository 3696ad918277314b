/*
 * Reads a rejection notice. It takes the tax authority code and name from the root attributes, the
 * same pair from СвНалОргНап, the general notice data, and one ErrorInfo per ПеречВыявНар element.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using MelveLin.util;
using CourierPluginNalogPFR.standard_plugins.nalog534;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.Documents {
    /* Документ "Сообщение об отказе в приеме налоговой декларации (расчета по страховым взносам), бухгалтерской (финансовой) отчетности" КНД 1166007 */
    public class RejectNotificationDoc : Document534Base {
		public class ErrorInfo {
			public String code; //КодОш
			public String text; //ТекстОш
		}
		public GenericNotificationInfo notificationInfo;
		public AbonentInfo taxpayer;
		public AbonentInfo sender;
		public String taxCode; // КодНО
		public String taxAgName; // НаимНО
		public String rcpTaxCode; //КодНО
		public String rcpTaxAgName; //НаимНО


		public List<ErrorInfo> errorList = new List<ErrorInfo>();		

		protected override void parseDocNode(XmlNode docNode) {
			taxCode = XmlUtil.getAttrValue(docNode, "КодНО");
			taxAgName = XmlUtil.getAttrValue(docNode, "НаимНО");

			XmlNode rcpNode = docNode.SelectSingleNode("СвНалОргНап");
			rcpTaxCode = XmlUtil.getAttrValue(rcpNode,"КодНО");
			rcpTaxAgName = XmlUtil.getAttrValue(rcpNode,"НаимНО");

			XmlNode noti = docNode.SelectSingleNode("СведУведУточ/ОбщСвУвед");
			notificationInfo = new GenericNotificationInfo();
			notificationInfo.parse(noti);
			XmlNodeList opsNodes = docNode.SelectNodes("СведУведУточ/ПеречВыявНар");
			// Each entry must contain both КодОш and ТекстОш, or reading it throws. Errors are
			// appended, so parsing twice duplicates them. taxpayer and sender are not filled by
			// this method.
			foreach (XmlNode opsNode in opsNodes) {
				ErrorInfo ei = new ErrorInfo();
				ei.code = opsNode.SelectSingleNode("КодОш").InnerText;
				ei.text = opsNode.SelectSingleNode("ТекстОш").InnerText;
				errorList.Add(ei);
			}
		}
	}
}
