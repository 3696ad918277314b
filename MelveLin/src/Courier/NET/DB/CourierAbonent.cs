/*
 * Maps one ABONENTS row onto properties and writes it back, keeps extra fields as XML text in
 * extendedInfo, and fetches the abonent's mail server, user and certificates. insert and update
 * each send the same eleven columns in one order, with null strings stored as empty ones. Every
 * extended-property call parses extendedInfo into a fresh XmlDocument, and a setter serializes it
 * back, so that string is the only state the XML helpers share. Certificate methods all start from
 * getCertificates and filter the list in memory; chooseCryptCertForSignFromMY also checks the
 * CurrentUser personal store for a private key.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using MelveLin.DB;

namespace Courier.NET.DB
{
	/// <summary>
	/// Абонент (организация, орган, сервер обмена...): запись ABONENTS с расширенными сведениями в XML (ABN_EXT_INFO)
	/// </summary>
	public partial class CourierAbonent : AGenericDBRecord, IGenericArmAbonent
	{
		/// <summary>
		/// Root element name: bare fragments in extendedInfo are wrapped in it, and an empty
		/// document is created with it.
		/// </summary>
		public const string EXT_INFO_ROOT = "extInfo";

		/// <summary>
		/// Коды контрагентов, регистрационные сведения которых уже обновлены в этом сеансе
		/// </summary>
		public static List<string> UpToDateRegInfoContragents = new List<string>();

		protected override string TableName { get { return "ABONENTS"; } }
		protected override string IdColumn { get { return "ABN_ID"; } }

		public string Name { get; set; }
		public string code { get; set; }
		public string type { get; set; }
		public string email { get; set; }
		public string subjectIdentifier { get; set; }
		public string CardId { get; set; }
		public string extendedInfo { get; set; }
		public int? mailServerId { get; set; }
		public bool isDeleted { get; set; }
		public bool isBlocked { get; set; }
		public bool local { get; set; }

		protected override void readFields()
		{
			base.readFields();
			Name = fieldStr("ABN_NAME");
			code = fieldStr("ABN_CODE");
			type = fieldStr("ABN_TYPE");
			email = fieldStr("ABN_EMAIL");
			subjectIdentifier = fieldStr("ABN_IDENTIFIER");
			CardId = fieldStr("ABN_CARD_ID");
			extendedInfo = fieldStr("ABN_EXT_INFO");
			mailServerId = fieldInt("ABN_MAIL_SERVER_ID");
			isDeleted = fieldBool("ABN_DELETED");
			isBlocked = fieldBool("ABN_BLOCKED");
			local = fieldBool("ABN_LOCAL");
		}

		public int insert()
		{
			// Values bind to @param1..@param11 by position, so their order must match the column
			// list. The new key is kept in id and also returned.
			id = executeInsert("INSERT INTO ABONENTS (ABN_NAME, ABN_CODE, ABN_TYPE, ABN_EMAIL, ABN_IDENTIFIER, ABN_CARD_ID, ABN_EXT_INFO, ABN_MAIL_SERVER_ID, ABN_DELETED, ABN_BLOCKED, ABN_LOCAL) " +
				"VALUES (@param1, @param2, @param3, @param4, @param5, @param6, @param7, @param8, @param9, @param10, @param11)",
				Name ?? "", code ?? "", type ?? "", email ?? "", subjectIdentifier ?? "", CardId ?? "", extendedInfo ?? "", dbValue(mailServerId), isDeleted, isBlocked, local);
			return id;
		}

		public void update()
		{
			// Same eleven values as insert, plus Id as @param12 in the WHERE clause; adding a
			// column means changing both statements.
			executeNonQuery("UPDATE ABONENTS SET ABN_NAME=@param1, ABN_CODE=@param2, ABN_TYPE=@param3, ABN_EMAIL=@param4, ABN_IDENTIFIER=@param5, ABN_CARD_ID=@param6, " +
				"ABN_EXT_INFO=@param7, ABN_MAIL_SERVER_ID=@param8, ABN_DELETED=@param9, ABN_BLOCKED=@param10, ABN_LOCAL=@param11 WHERE ABN_ID=@param12",
				Name ?? "", code ?? "", type ?? "", email ?? "", subjectIdentifier ?? "", CardId ?? "", extendedInfo ?? "", dbValue(mailServerId), isDeleted, isBlocked, local, Id);
		}

		/// <summary>
		/// Абонент по Id или null
		/// </summary>
		public static new CourierAbonent getById(int abnId)
		{
			return get<CourierAbonent>("ABN_ID=@param1", abnId);
		}

		/// <summary>
		/// Собственные организации (учетные записи) базы, не удаленные и не заблокированные
		/// </summary>
		public static List<CourierAbonent> getLocalAbonents()
		{
			// @param2 (false) is used for both the deleted and the blocked flag; results are
			// sorted by name.
			return getAll<CourierAbonent>("ABN_LOCAL=@param1 AND ABN_DELETED=@param2 AND ABN_BLOCKED=@param2", "ABN_NAME", true, false);
		}

		/// <summary>
		/// Перечитать абонента из БД
		/// </summary>
		public void refresh()
		{
			base.getById(Id);
		}

		/// <summary>
		/// Своя (локальная) организация ли это
		/// </summary>
		public bool isPFRAbonent() { return type == "Страхователь"; }

		public bool isLocal()
		{
			return local;
		}

		#region расширенные сведения
		/// <summary>
		/// Копия XML расширенных сведений (корень extInfo, как его читают карточки и формы запросов)
		/// </summary>
		public XmlDocument getExtInfoXml()
		{
			// Builds a new document on every call, so edits to the returned copy change nothing
			// until a setter writes extendedInfo back.
			XmlDocument x = new XmlDocument();
			if (!String.IsNullOrEmpty(extendedInfo))
			{
				string s = extendedInfo.Trim();
				// Text that starts with neither the root tag nor an XML declaration is wrapped.
				// For example, "<КПП>1</КПП><host>h</host>" becomes one extInfo element with two
				// children and can then be loaded. Malformed text makes LoadXml throw.
				if (!s.StartsWith("<" + EXT_INFO_ROOT + ">") && !s.StartsWith("<" + EXT_INFO_ROOT + " ") && !s.StartsWith("<?xml"))
					s = "<" + EXT_INFO_ROOT + ">" + s + "</" + EXT_INFO_ROOT + ">";
				x.LoadXml(s);
			}
			else
				x.AppendChild(x.CreateElement(EXT_INFO_ROOT));
			return x;
		}

		private static XmlNode findExtNode(XmlDocument x, string name)
		{
			XmlNode n = null;
			try
			{
				// name is an XPath relative to the root; an invalid expression is caught and
				// treated as not found, so getters return "".
				n = x.DocumentElement.SelectSingleNode(name);
			}
			catch (System.Xml.XPath.XPathException) { }
			return n;
		}

		/// <summary>
		/// Значение расширенного свойства (имя - путь от корня, например КПП или ExtInfo/LastName1); пустая строка, если нет
		/// </summary>
		public string getExtProperty(string name)
		{
			XmlNode n = findExtNode(getExtInfoXml(), name);
			return n == null ? "" : n.InnerText;
		}

		/// <summary>
		/// XML содержимое расширенного свойства; withNode - вместе с самим элементом
		/// </summary>
		public string getExtPropertyXml(string name, bool withNode)
		{
			XmlNode n = findExtNode(getExtInfoXml(), name);
			if (n == null) return "";
			return withNode ? n.OuterXml : n.InnerXml;
		}

		private XmlNode ensureExtNode(XmlDocument x, string name)
		{
			// Reuses the node if the path already resolves. Otherwise it walks the '/'-separated
			// parts and creates each missing element. "ExtInfo/LastName1" on an empty root adds
			// ExtInfo and then LastName1 inside it.
			XmlNode n = findExtNode(x, name);
			if (n != null) return n;
			XmlNode parent = x.DocumentElement;
			foreach (string part in name.Split('/'))
			{
				XmlNode c = parent.SelectSingleNode(part);
				if (c == null) { c = x.CreateElement(part); parent.AppendChild(c); }
				parent = c;
			}
			return parent;
		}

		public void setExtInfoProperty(string name, string value) { setExtInfoProperty(name, value, true); }

		public void setExtInfoProperty(string name, string value, bool saveToDB)
		{
			XmlDocument x = getExtInfoXml();
			// Missing elements are created first; a null value becomes empty text.
			ensureExtNode(x, name).InnerText = value ?? "";
			// After any set, the stored text always has the extInfo root wrapper.
			extendedInfo = x.DocumentElement.OuterXml;
			// The database is written only when asked and only for a record that already has an
			// Id; a new abonent gets these values on its later insert.
			if (saveToDB && Id != 0) update();
		}

		public void setExtInfoPropertyXml(string name, string innerXml, bool saveToDB)
		{
			XmlDocument x = getExtInfoXml();
			// innerXml is parsed as markup, so malformed input makes this assignment throw.
			ensureExtNode(x, name).InnerXml = innerXml ?? "";
			extendedInfo = x.DocumentElement.OuterXml;
			if (saveToDB && Id != 0) update();
		}
		#endregion

		#region связанные записи
		/// <summary>
		/// Абонент почтового сервера (оператора), через который идет обмен этого абонента
		/// </summary>
		public CourierAbonent getMailServer()
		{
			// An explicit mailServerId wins; otherwise this falls back to an undeleted, unblocked
			// record of type Оператор.
			if (mailServerId.HasValue) return get<CourierAbonent>("ABN_ID=@param1", mailServerId.Value);
			return get<CourierAbonent>("ABN_TYPE=@param1 AND ABN_DELETED=@param2 AND ABN_BLOCKED=@param2", "Оператор", false);
		}

		public CourierUser getDefaultUser()
		{
			// Picks a not-deleted user linked to this abonent by USER_ABN_ID.
			return get<CourierUser>("USER_ABN_ID=@param1 AND USER_DELETED=@param2", Id, false);
		}

		/// <summary>
		/// Сертификаты пользователей абонента
		/// </summary>
		public List<CourierCert> getCertificates()
		{
			// Certificates are linked through the abonent's users, not to the abonent directly.
			return getAll<CourierCert>("CERT_USER_ID IN (SELECT USER_ID FROM USERS WHERE USER_ABN_ID=@param1)", "CERT_ID", Id);
		}

		public CourierCert getCertificateByThumbprint(string thumbprint)
		{
			// A null thumbprint returns null; otherwise the match ignores case.
			if (thumbprint == null) return null;
			foreach (CourierCert c in getCertificates())
				if (String.Equals(c.Thumbprint, thumbprint, StringComparison.OrdinalIgnoreCase)) return c;
			return null;
		}

		public List<CourierCert> getCertificatesForSigning()
		{
			return getCertificatesForSigning(0, false);
		}

		/// <summary>
		/// Действующие сертификаты с правами подписи signRights (0 - любые); includeExpired - и просроченные
		/// </summary>
		public List<CourierCert> getCertificatesForSigning(int signRights, bool includeExpired)
		{
			List<CourierCert> res = new List<CourierCert>();
			foreach (CourierCert c in getCertificates())
			{
				// Encryption and revoked certificates never count as signing certificates.
				if (c.IsForEncryption || c.IsRevoked) continue;
				// A certificate with no EndDate is never treated as expired.
				if (!includeExpired && c.EndDate.HasValue && c.EndDate.Value < DateTime.Now) continue;
				// signRights is a bit mask: asking for 2 keeps a certificate with rights 3 (3 & 2
				// = 2) but skips one with rights 1 (1 & 2 = 0).
				if (signRights != 0 && (c.SignRights & signRights) == 0) continue;
				res.Add(c);
			}
			return res;
		}

		public List<CourierCert> getMyCertificatesForSigning(int signRights, bool includeExpired) { return getCertificatesForSigning(signRights, includeExpired); }
		public List<CourierCert> getMyCertificatesForCrypting() { return getCertificatesForCrypting(); }
		/// <summary>
		/// Same expiry rule as signing, but it does not filter on encryption or sign rights.
		/// </summary>
		public List<CourierCert> getActiveCertificates() { return getCertificates().FindAll(c => !c.IsRevoked && (!c.EndDate.HasValue || c.EndDate.Value >= DateTime.Now)); }

		/// <summary>
		/// Сертификаты шифрования абонента (getCertificatesForCrypting) как X509
		/// </summary>
		public System.Security.Cryptography.X509Certificates.X509Certificate2Collection getX509CertificatesForCrypting()
		{
			var res = new System.Security.Cryptography.X509Certificates.X509Certificate2Collection();
			foreach (CourierCert c in getCertificatesForCrypting())
			{
				var x = c.getX509Certificate();
				// Certificates that give no X509 object are left out.
				if (x != null) res.Add(x);
			}
			return res;
		}

		/// <summary>
		/// Сертификаты шифрования абонента; если их нет - все его сертификаты
		/// </summary>
		public List<CourierCert> getCertificatesForCrypting()
		{
			List<CourierCert> all = getCertificates();
			List<CourierCert> res = all.FindAll(c => c.IsForEncryption && !c.IsRevoked);
			// With no encryption certificates, every non-revoked certificate is used instead.
			return res.Count > 0 ? res : all.FindAll(c => !c.IsRevoked);
		}
		#endregion
	
		/// <summary>
		/// Сертификат абонента для подписи, закрытый ключ которого есть в хранилище "Личные" (первый действующий
		/// сертификат шифрования); cert - он же из хранилища; null, если такого нет
		/// </summary>
		public CourierCert chooseCryptCertForSignFromMY(out System.Security.Cryptography.X509Certificates.X509Certificate2 cert)
		{
			cert = null;
			foreach (CourierCert c in getCertificatesForCrypting())
			{
				// Expired certificates are skipped before the store is searched.
				if (c.EndDate.HasValue && c.EndDate.Value < DateTime.Now) continue;
				cert = MelveLin.util.CryptUtils.getCertFromStore(c.Thumbprint, System.Security.Cryptography.X509Certificates.StoreName.My, System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser);
				// Returns the first certificate that is in the CurrentUser personal store and has
				// a private key there.
				if (cert != null && MelveLin.util.CryptUtils.hasPrivateKey(cert)) return c;
			}
			// Resets cert so that a store certificate without a private key from the last loop
			// pass is not handed back.
			cert = null;
			return null;
		}

		public CourierCert chooseCryptCertForSignFromMY()
		{
			System.Security.Cryptography.X509Certificates.X509Certificate2 cert;
			// Same search; the store certificate is dropped.
			return chooseCryptCertForSignFromMY(out cert);
		}
}
}
