using System;
using System.Xml;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.Documents{
	/// <summary>
	/// Сведения об абоненте (продолжение): подписант документа и добавление сведений в узел-родитель
	/// </summary>
	public partial class AbonentInfo{
		/// <summary>
		/// Дополнительные сведения подписанта: должность и признак (1 - руководитель, 2 - представитель)
		/// </summary>
		public class SignerExtraInfo{
			public string position;
			public int signType = 1;
		}

		public SignerExtraInfo signerExtraInfo;

		/// <summary>
		/// Узел подписанта: признак ПрПодп, должность, ИНН физлица (12 знаков), ФИО (из fio или
		/// из наименования "Фамилия Имя Отчество")
		/// </summary>
		public XmlElement appendSignerInfoXML(XmlNode parent, string tagName){
			XmlDocument xml = parent as XmlDocument ?? parent.OwnerDocument;
			XmlElement node = xml.CreateElement(tagName);
			SignerExtraInfo extra = signerExtraInfo ?? new SignerExtraInfo();
			XmlUtil.setAttrValue(node, "ПрПодп", extra.signType.ToString());
			if (!string.IsNullOrEmpty(extra.position)) XmlUtil.setAttrValue(node, "Должн", extra.position);
			if (inn != null && inn.Length == 12) XmlUtil.setAttrValue(node, "ИННФЛ", inn);
			FIO f = fio;
			if (f == null || string.IsNullOrEmpty(f.lastName)){
				string[] parts = (name ?? "").Split(new char[]{' '}, 3, StringSplitOptions.RemoveEmptyEntries);
				f = new FIO(){ lastName = parts.Length > 0 ? parts[0] : "", firstName = parts.Length > 1 ? parts[1] : "", middleName = parts.Length > 2 ? parts[2] : "" };
			}
			XmlElement fioNode = xml.CreateElement("ФИО");
			XmlUtil.setAttrValue(fioNode, "Фамилия", f.lastName);
			XmlUtil.setAttrValue(fioNode, "Имя", f.firstName);
			if (!string.IsNullOrEmpty(f.middleName)) XmlUtil.setAttrValue(fioNode, "Отчество", f.middleName);
			node.AppendChild(fioNode);
			parent.AppendChild(node);
			return node;
		}
	}
}
