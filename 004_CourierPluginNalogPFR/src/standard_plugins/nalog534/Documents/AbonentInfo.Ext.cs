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

		public AbonentInfo(){
		}

		public AbonentInfo(string name, string inn, string kpp){
			this.name = name;
			this.inn = inn;
			this.kpp = kpp;
		}

		/// <summary>
		/// Сведения об абоненте (generateXml) добавляются дочерним узлом parent. Флаги вызова
		/// (сведения отправителя / с адресом) на состав узла не влияют.
		/// </summary>
		public XmlElement appendAbonentInfoXML(XmlNode parent, string ulTagName, string flTagName, bool isSender, bool withAddress){
			XmlDocument xml = parent as XmlDocument ?? parent.OwnerDocument;
			XmlElement node = generateXml(xml, ulTagName, flTagName);
			parent.AppendChild(node);
			return node;
		}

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
