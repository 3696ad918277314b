using System;
using MelveLin.util;
using System.Xml;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.Documents{
	/// <summary>
	/// Информация о владельце счета (одна из XMLных схем)
	/// </summary>
	public partial class AbonentInfo{
	
		/// <summary>
		/// Фамилия, имя и отчество плательщика, если ИНН налогоплательщика отсутствует
		/// </summary>
		public class FIO{
			/// <summary> Имя </summary>
			public string firstName;
			/// <summary> Фамилия </summary>
			public string lastName;
			/// <summary> Отчество </summary>
			public string middleName;
		}

		////////////////////////////////////////////////////////////////////////
		// block: member variables
		////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Название абонента
		/// </summary>
		public string name;
		
		/// <summary>
		/// ИНН абонента
		/// </summary>
		public string inn;

		/// <summary>
		/// КПП абонента (может быть пустой строкой)
		/// </summary>
		public string kpp;

		/// <summary>
		/// email-адрес абонента
		/// </summary>
		public string email;

		/// <summary>
		/// Информация о владельце счета, если он - физическое лицо
		/// </summary>
		public FIO fio;

		public AbonentInfo(){
		}

		/// <summary>
		/// Физическое лицо (ИНН из 12 знаков) получает ФИО из наименования "Фамилия Имя Отчество"
		/// (без префикса ИП/ИЧП), как в generateXml.
		/// </summary>
		public AbonentInfo(string name, string inn, string kpp){
			this.name = name;
			this.inn = inn;
			this.kpp = kpp;
			if (inn != null && inn.Length == 12){
				string n = name ?? "";
				if (n.StartsWith("ИП ")) n = n.Substring(3);
				else if (n.StartsWith("ИЧП ")) n = n.Substring(4);
				string[] fioArr = n.Split(" ".ToCharArray(), 3);
				fio = new FIO(){ lastName = fioArr[0], firstName = fioArr.Length > 1 ? fioArr[1] : " ", middleName = fioArr.Length > 2 ? fioArr[2] : "" };
			}
		}

		/// <summary>
		/// Добавляет ноду абонента (generateXml) в parent. allowCodes - 4-значный код налогового
		/// органа и 3-значный код спецоператора пишутся как КодНО/СпецОперат, иначе как организация;
		/// withEmail - добавляется атрибут АдрЭлПочт, если адрес известен.
		/// </summary>
		public XmlElement appendAbonentInfoXML(XmlNode parent, string ulTagName, string flTagName, bool allowCodes, bool withEmail){
			XmlDocument xml = parent as XmlDocument ?? parent.OwnerDocument;
			XmlElement itemNode;
			if (allowCodes || inn == null || (inn.Length != 3 && inn.Length != 4))
				itemNode = generateXml(xml, ulTagName, flTagName);
			else {
				itemNode = xml.CreateElement(ulTagName);
				XmlUtil.setAttrValue(itemNode, "НаимОрг", name);
				XmlUtil.setAttrValue(itemNode, "ИННЮЛ", inn);
				XmlUtil.setAttrValue(itemNode, "КПП", kpp);
			}
			if (withEmail && !string.IsNullOrEmpty(email))
				XmlUtil.setAttrValue(itemNode, "АдрЭлПочт", email);
			parent.AppendChild(itemNode);
			return itemNode;
		}
		////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Генерация отдельной ноды, которая описывает абонента
		/// </summary>
		/// <param name="xml">Полный исходный документ, в котором формируется нода. 
		/// xml является по сути выходным параметром</param>
		/// <param name="ulTagName">"СвНП" или "СвОргФЛ"</param>
		/// <param name="fltagName">"СвФЛ" или "СвИП"</param>
		/// <returns>Сформированнаю нода, описывающая абонента</returns>
		public XmlElement generateXml( XmlDocument xml, string ulTagName, string fltagName){			
			XmlElement itemNode=null;
						
			// Если код, то это налоговый орган
			if( inn.Length==4){
				itemNode=xml.CreateElement("КодНО");
				itemNode.InnerText=inn;
				return itemNode;
			}

			// Если спецкод - то это какая-то спец.организация
			if( inn.Length==3){
				itemNode = xml.CreateElement("СпецОперат");
				XmlUtil.setAttrValue( itemNode, "НаимОрг", name);
				XmlUtil.setAttrValue( itemNode, "ИденСОС", inn);
				return itemNode;
			}

			// Если ИНН состоит из 10 цифр - юридическое лицо.
			// Будем считать, что если 12 - ИП, если 10 - ЮЛ.
			// Вряд ли бывают Юридические лица с 12-значными ИНН.
			bool isUL = (inn.Length!=12);

			// Создаем ноду и устанавливаем обязательные атрибуты
			itemNode = xml.CreateElement(isUL ? ulTagName : fltagName );
			if( isUL){
				XmlUtil.setAttrValue( itemNode, "НаимОрг", name);
				XmlUtil.setAttrValue( itemNode, "ИННЮЛ", inn);
				XmlUtil.setAttrValue( itemNode, "КПП", kpp);
			} else {
				// An empty or all-zero 12-digit value leaves the ИННФЛ attribute out.
				if (!string.IsNullOrEmpty(inn) && inn != "000000000000") XmlUtil.setAttrValue( itemNode, "ИННФЛ", inn); // ИНН может быть неизвестен
				// ФИО может отсутствовать (если для двоих плательщиков указан один и тот же ИНН)
				if( fio==null || fio.lastName==""){
					fio = new FIO();
					if (name == null) name = "";
					// Strips the prefix so it does not end up as the surname; "ИП Иванов Иван
					// Иванович" gives surname Иванов, first name Иван, patronymic Иванович.
					if (name.StartsWith("ИП ")) name = name.Substring(3);
					else if (name.StartsWith("ИЧП ")) name = name.Substring(4);
					// The limit of 3 keeps any further words inside the patronymic.
					string[] fioArr=name.Split(" ".ToCharArray(), 3);
					try{
						fio.lastName = fioArr[0];
						// Defaults are set before the indexed reads. With one word, fioArr[1]
						// throws, leaving first name " " and an empty patronymic.
						fio.firstName = " ";
						fio.middleName = "";
						fio.firstName = fioArr[1];
						fio.middleName = fioArr[2];
					} catch (Exception){
					}
				}
				
				XmlElement fioNode = xml.CreateElement("ФИО");
				XmlUtil.setAttrValue(fioNode, "Фамилия", fio.lastName);
				XmlUtil.setAttrValue(fioNode, "Имя", fio.firstName);
				// An empty patronymic is left out rather than written as an empty attribute.
				if( !string.IsNullOrEmpty(fio.middleName)) XmlUtil.setAttrValue( fioNode, "Отчество", fio.middleName);
				itemNode.AppendChild( fioNode);
			}
			return itemNode;
		}

		////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Парсинг отдельной ноды
		/// </summary>
		/// <param name="node">Нода, из которой производится парсинг (выходной параметр)</param>
		public void parse( XmlNode node){
			bool isUL = true;
			inn = XmlUtil.getAttrValue( node, "ИННЮЛ");
			// A missing ИННЮЛ means a person. Nodes with only КодНО or СпецОперат also land here,
			// and name is then left untouched.
			if( string.IsNullOrEmpty(inn))
			{
				inn = XmlUtil.getAttrValue( node, "ИННФЛ");
				isUL = false;
			}
			if( isUL)
			{
				name = XmlUtil.getAttrValue( node, "НаимОрг");
				kpp = XmlUtil.getAttrValue( node, "КПП");
			}
			else
			{
				fio = new FIO();
				
				// If there is no ФИО child, fioNode is null and the reads depend on how
				// getAttrValue treats null.
				XmlNode fioNode = node.SelectSingleNode("ФИО");
				fio.firstName = XmlUtil.getAttrValue(fioNode, "Имя");
				fio.lastName = XmlUtil.getAttrValue(fioNode, "Фамилия");
				fio.middleName = XmlUtil.getAttrValue(fioNode, "Отчество");
			}
		}
	}
}
