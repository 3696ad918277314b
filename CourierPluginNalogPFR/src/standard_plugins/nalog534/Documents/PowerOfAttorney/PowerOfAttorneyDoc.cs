/*
 * Builds the XML body of a power of attorney with KND 1166005, format 5.01, from public fields
 * that hold fragment objects. fillDocumentNode writes its sections in a fixed order: accounting
 * data, represented taxpayer, grantor, authorized representative with powers, and certifier.
 * appendDocFragment creates each element in this document and lets the fragment fill it. Some
 * sections remove nested data from the caller's fragments before writing them. parseDocNode
 * restores nothing.
 */
using System;
using System.Xml;
using MelveLin.util;
using System.Collections.Generic;
using Courier;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.Documents.PowerOfAttorney {
	public class PowerOfAttorneyDoc : Document534Base {
		public enum MandatorType {
			RepresentedPerson = 1,
			LegalRepresentative = 2,
			AuthorizedRepresentative = 3
		}

		public PowerOfAttorneyDoc() {
			knd = "1166005";
			formatVersion = "5.01";
		}

		public string taxCode;
		public PoAInfo info = new PoAInfo();

		// СвПредст
		public FlInfo taxpayerFl;
		public UlInfo taxpayerUl;

		// СвДовер
		public MandatorType mandatorType;
		public FlInfo mandatorFl;
		public UlInfo mandatorUl;

		// СвПред
		public FlInfo authorizedRepresentativeFl;
		public UlInfo authorizedRepresentativeUl;

		// ОргФЛ
		public List<String> credentials = new List<string>();
		public List<PermitedTaxpayerInfo> permitedTaxpayers = new List<PermitedTaxpayerInfo>();

		// OKATO
		public List<String> okatoList = new List<string>();

		// Удостоверяющий субьект
		public FlInfo certifierFl;
		public UlInfo certifierUl;

		protected override void fillDocumentNode(XmlElement docNode) {
			docNode.SetAttribute("КодНО", taxCode);

			appendDocFragment(docNode, "УчСвДов", info);
			XmlElement taxpayerNode = XmlUtil.AppendNode(docNode, "СвПредст");
			// The container elements are appended even when both fragments are null, which leaves
			// them empty. When both fragments are set, both are written.
			if (taxpayerFl != null)
				appendDocFragment(taxpayerNode, "НПФЛ", taxpayerFl);
			if (taxpayerUl != null)
				appendDocFragment(taxpayerNode, "НПЮЛ", taxpayerUl);

			XmlElement mandatorNode = XmlUtil.AppendNode(docNode, "СвДовер");
			// The enum's number is written. An unset mandatorType is 0, which matches no member,
			// so it is written as "0".
			mandatorNode.SetAttribute("ПрДов", ((int)mandatorType).ToString());
			XmlElement madatorSubNode = XmlUtil.AppendNode(mandatorNode, "СвЮЛФЛ");
			if (mandatorFl != null)
				appendDocFragment(madatorSubNode, "ФЛ", mandatorFl);
			// Clearing the manager's name here, and the manager or address below, changes the
			// caller's objects for good, so any later generation or other use of them lacks that
			// data.
			if (mandatorUl != null) {
				if (mandatorUl.manager != null)
					mandatorUl.manager.fio = null;
				appendDocFragment(madatorSubNode, "ЮЛ", mandatorUl);
			}

			XmlElement poNode = XmlUtil.AppendNode(docNode, "СвУпПред");
			XmlElement authorizedRepresentativeNode = XmlUtil.AppendNode(poNode, "СвПред");
			if (authorizedRepresentativeUl != null) {
				authorizedRepresentativeUl.manager = null;
				appendDocFragment(authorizedRepresentativeNode, "СвОрг", authorizedRepresentativeUl);
			}
			if (authorizedRepresentativeFl != null)
				appendDocFragment(authorizedRepresentativeNode, "СведФизЛ", authorizedRepresentativeFl);
			XmlElement credNode = XmlUtil.AppendNode(poNode, "ПолнДов");
			foreach (string cred in credentials)
				XmlUtil.AppendNode(credNode, "ПрОблПолн", cred);
			// PermitedFlInfo entries go under ФЛ and any other subclass goes under Орг. ПолнДов
			// lists all powers first, then the covered taxpayers, then the ОКАТО codes.
			foreach (PermitedTaxpayerInfo taxpayer in permitedTaxpayers) {
				XmlElement permNode = XmlUtil.AppendNode(credNode, "ОргФЛ");
				appendDocFragment(permNode, taxpayer is PermitedFlInfo?"ФЛ":"Орг", taxpayer);
			}
			foreach (string okato in okatoList)
				XmlUtil.AppendNode(credNode, "ОКАТО", okato);

			XmlElement cerNode = XmlUtil.AppendNode(docNode, "Удостов");
			if (certifierFl != null)
				appendDocFragment(cerNode, "СвФизЛиц", certifierFl);
			if (certifierUl != null) {
				certifierUl.address = null;
				certifierUl.manager = null;
				appendDocFragment(cerNode, "СвОрган", certifierUl);
			}
		}
		
		private XmlElement appendDocFragment(XmlNode node, string fragmentTagName, DocumentFragment fragment) {
			XmlElement fNode = xml.CreateElement(fragmentTagName);
			fragment.generate(fNode);
			node.AppendChild(fNode);
			return fNode;
		} 

		protected override void parseDocNode(XmlNode docNode) {
		}
	}
}
