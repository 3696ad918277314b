/*
 * Serializes the parts of a power-of-attorney document. Each fragment class writes its fields as
 * attributes or text of the element it is given, and the composite classes create child elements
 * and hand them to their nested fragments. Required attributes are set every time, while optional
 * ones are written only when non-empty or when a nullable value is present. Child elements are
 * created through the given node's OwnerDocument, so that node must already belong to a document.
 * No class here overrides parse, so reading a fragment back does nothing.
 */
using System;
using System.Xml;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.Documents.PowerOfAttorney {
	public class DocumentFragment {
		/// <summary>
		/// These are default no-ops, so a fragment that does not override a method produces or
		/// reads nothing.
		/// </summary>
		public virtual void generate(XmlNode node) {}
		public virtual void parse(XmlNode node) {}
	}

	public class FIO : DocumentFragment {
		public string lastName;
		public string firstName;
		public string middleName;

		public override void generate(XmlNode node) {
			XmlUtil.setAttrValue(node, "Фамилия", lastName);
			XmlUtil.setAttrValue(node, "Имя", firstName);
			XmlUtil.setAttrValue(node, "Отчество", middleName);
		}
	}

	public class Address : DocumentFragment {
		public string index;
		public string regionCode;
		public string district;
		public string city;
		public string locality;
		public string street;
		public string house;
		public string building;
		public string apartment;

		/// <summary>
		/// Only КодРегион is written unconditionally, and every other part is skipped when null or
		/// empty. An address that has just a region code therefore gives a single attribute.
		/// </summary>
		public override void generate(XmlNode node) {
			if (!String.IsNullOrEmpty(index))
				XmlUtil.setAttrValue(node, "Индекс", index);
			XmlUtil.setAttrValue(node, "КодРегион", regionCode);
			if (!String.IsNullOrEmpty(district))
				XmlUtil.setAttrValue(node, "Район", district);
			if (!String.IsNullOrEmpty(city))
				XmlUtil.setAttrValue(node, "Город", city);
			if (!String.IsNullOrEmpty(locality))
				XmlUtil.setAttrValue(node, "НаселПункт", locality);
			if (!String.IsNullOrEmpty(street))
				XmlUtil.setAttrValue(node, "Улица", street);
			if (!String.IsNullOrEmpty(house))
				XmlUtil.setAttrValue(node, "Дом", house);
			if (!String.IsNullOrEmpty(building))
				XmlUtil.setAttrValue(node, "Корпус", building);
			if (!String.IsNullOrEmpty(apartment))
				XmlUtil.setAttrValue(node, "Кварт", apartment);
		}
	}

	public class IdentityCard : DocumentFragment {
		public string docTypeCode;
		public string number;
		public DateTime date;
		public string issuerName;
		public string issuerCode;

		public override void generate(XmlNode node) {
			XmlUtil.setAttrValue(node, "КодВидДок", docTypeCode);
			XmlUtil.setAttrValue(node, "СерНомДок", number);
			XmlUtil.setAttrValue(node, "ДатаДок", date.ToString("dd.MM.yyyy"));
			XmlUtil.setAttrValue(node, "ВыдДок", issuerName);
			XmlUtil.setAttrValue(node, "КодВыдДок", issuerCode);
		}
	}

	public class FlInfo : DocumentFragment {
		public string inn;
		public string ogrn;
		public string nationality;
		public DateTime? birthDate;
		/// <summary>
		/// fio and address start as empty objects, so ФИО and АдрРФ are written every time.
		/// identityCard starts null, so УдЛичн appears only after one is assigned.
		/// </summary>
		public FIO fio = new FIO();
		public Address address = new Address();
		public IdentityCard identityCard = null;

		public override void generate(XmlNode node) {
			XmlUtil.setAttrValue(node, "ИННФЛ", inn);
			if (!String.IsNullOrEmpty(ogrn))
				XmlUtil.setAttrValue(node, "ОГРНИП", ogrn);
			if (!String.IsNullOrEmpty(nationality))
				XmlUtil.setAttrValue(node, "Гражданство", nationality);
			if (birthDate.HasValue)
				XmlUtil.setAttrValue(node, "ДатаРожд", birthDate.Value.ToString("dd.MM.yyyy"));

			// The children come out in the order ФИО, АдрРФ, УдЛичн, after the attributes.
			XmlElement fioNode = node.OwnerDocument.CreateElement("ФИО");
			fio.generate(fioNode);
			node.AppendChild(fioNode);

			XmlElement addrNode = node.OwnerDocument.CreateElement("АдрРФ");
			address.generate(addrNode);
			node.AppendChild(addrNode);

			if (identityCard != null) {
				XmlElement docNode = node.OwnerDocument.CreateElement("УдЛичн");
				identityCard.generate(docNode);
				node.AppendChild(docNode);
			}
		}
	}

	public class ManagerInfo : DocumentFragment {
		public string position;
		public string inn;
		/// <summary>
		/// This is null by default, and then no ФИО child is written.
		/// </summary>
		public FIO fio;

		public override void generate(XmlNode node) {
			XmlUtil.setAttrValue(node, "ДолжОтв", position);
			XmlUtil.setAttrValue(node, "ИННФЛ", inn);
			if (fio != null) {
				XmlElement fioNode = node.OwnerDocument.CreateElement("ФИО");
				node.AppendChild(fioNode);
				fio.generate(fioNode);
			}
		}
	}

	public class UlInfo : DocumentFragment {
		public string name;
		public string inn;
		public string kpp;
		public string ogrn;
		/// <summary>
		/// address and manager start null, and each child element is written only when its field is
		/// set.
		/// </summary>
		public Address address;
		public ManagerInfo manager;

		public override void generate(XmlNode node) {
			XmlUtil.setAttrValue(node, "НаимОрг", name);
			XmlUtil.setAttrValue(node, "ИННЮЛ", inn);
			XmlUtil.setAttrValue(node, "КПП", kpp);
			XmlUtil.setAttrValue(node, "ОГРН", ogrn);
			if (address != null) {
				XmlElement addrNode = node.OwnerDocument.CreateElement("АдрРФ");
				address.generate(addrNode);
				node.AppendChild(addrNode);
			}
			if (manager != null) { 
				XmlElement mngNode = node.OwnerDocument.CreateElement("СвРукОрг");
				manager.generate(mngNode);
				node.AppendChild(mngNode);
			}
		}
	}

	public class PoAInfo : DocumentFragment {
		public string number;
		public DateTime dateFrom;
		/// <summary>
		/// ДатаОкон is written only when an end date is given, while ДатаНач is written every time.
		/// </summary>
		public DateTime? dateTo;

		public override void generate(XmlNode node) {
			XmlUtil.setAttrValue(node, "НомДовер", number);
			XmlUtil.setAttrValue(node, "ДатаНач", dateFrom.ToString("dd.MM.yyyy"));
			if (this.dateTo.HasValue)
				XmlUtil.setAttrValue(node, "ДатаОкон", this.dateTo.Value.ToString("dd.MM.yyyy"));
		}
	}

	/// <summary>
	/// This is the base for the taxpayers the power of attorney covers. PowerOfAttorneyDoc picks
	/// the element name from the concrete subclass.
	/// </summary>
	public abstract class PermitedTaxpayerInfo : DocumentFragment {
		public string inn;
	}

	public class PermitedUlInfo : PermitedTaxpayerInfo {
		public string kpp;
		public string name;

		/// <summary>
		/// The organization name becomes the element text, and the INN and KPP become attributes.
		/// Setting InnerText replaces any children the node already has.
		/// </summary>
		public override void generate(XmlNode node) {
			XmlUtil.setAttrValue(node, "ИННЮЛ", inn);
			XmlUtil.setAttrValue(node, "КПП", kpp);
			node.InnerText = name;
		}

		/// <summary>
		/// This text is for display, and generate does not use it.
		/// </summary>
		public override string ToString() {
			return "ЮЛ: " + name + ", ИНН: " + inn + ", КПП: " + kpp;
		}
	}

	public class PermitedFlInfo : PermitedTaxpayerInfo {
		/// <summary>
		/// An individual is written as just the INN text, with no attributes.
		/// </summary>
		public override void generate(XmlNode node) {
			node.InnerText = inn;
		}

		public override string ToString() {
			return "ФЛ, ИНН: " + inn;
		}
	}
}
