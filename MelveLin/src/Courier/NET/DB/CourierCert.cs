/*
 * Maps CERTIFICATES rows to user certificates: owner details, signing rights, validity and
 * revocation dates, and the raw certificate bytes. getX509Certificate turns the stored bytes into
 * an X509Certificate2 for cryptographic use. insert writes a new row, with nullable dates and
 * bytes passed through dbValue.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace Courier.NET.DB
{
	/// <summary>
	/// Сертификат пользователя (CERTIFICATES)
	/// </summary>
	public class CourierCert : AGenericDBRecord
	{
		protected override string TableName { get { return "CERTIFICATES"; } }
		protected override string IdColumn { get { return "CERT_ID"; } }

		public int UserId { get; set; }
		public string Thumbprint { get; set; }
		public string OwnerFIO { get; set; }
		public string OwnerCompany { get; set; }
		public string OwnerEmail { get; set; }
		public string OwnerPosition { get; set; }
		public int SignRights { get; set; }
		public DateTime? StartDate { get; set; }
		public DateTime? EndDate { get; set; }
		public DateTime? RevokeDate { get; set; }
		public bool IsForEncryption { get; set; }
		public byte[] CertFile { get; set; }
		public string SignStamp { get; set; }

		/// <summary>
		/// Отозван ли сертификат на текущий момент
		/// </summary>
		public bool IsRevoked
		{
			// A revocation date in the future still reports false until that moment passes; the
			// comparison uses local DateTime.Now.
			get { return RevokeDate.HasValue && RevokeDate.Value <= DateTime.Now; }
		}

		protected override void readFields()
		{
			base.readFields();
			UserId = fieldInt("CERT_USER_ID") ?? 0;
			Thumbprint = fieldStr("CERT_THUMBPRINT");
			OwnerFIO = fieldStr("CERT_OWNER_FIO");
			OwnerCompany = fieldStr("CERT_OWNER_COMPANY");
			OwnerEmail = fieldStr("CERT_OWNER_EMAIL");
			OwnerPosition = fieldStr("CERT_OWNER_POSITION");
			// A missing CERT_SIGN_RIGHTS is read as 0.
			SignRights = fieldInt("CERT_SIGN_RIGHTS") ?? 0;
			StartDate = fieldDate("CERT_START_DATE");
			EndDate = fieldDate("CERT_END_DATE");
			RevokeDate = fieldDate("CERT_REVOKE_DATE");
			IsForEncryption = fieldBool("CERT_FOR_ENCRYPTION");
			CertFile = fieldBytes("CERT_FILE");
			SignStamp = fieldStr("CERT_SIGN_STAMP");
		}

		/// <summary>
		/// Сертификат X.509 из CERT_FILE (null, если файла нет)
		/// </summary>
		public X509Certificate2 getX509Certificate()
		{
			// Null or empty bytes return null without calling the constructor. Bytes that are not
			// a valid certificate make X509Certificate2 throw a CryptographicException.
			return CertFile == null || CertFile.Length == 0 ? null : new X509Certificate2(CertFile);
		}

		public int insert()
		{
			// Null strings are written as empty strings. Nullable dates and the certificate bytes
			// go through dbValue, and the generated key is stored in id before it is returned.
			id = executeInsert("INSERT INTO CERTIFICATES (CERT_USER_ID, CERT_THUMBPRINT, CERT_OWNER_FIO, CERT_OWNER_COMPANY, CERT_OWNER_EMAIL, CERT_OWNER_POSITION, " +
				"CERT_SIGN_RIGHTS, CERT_START_DATE, CERT_END_DATE, CERT_REVOKE_DATE, CERT_FOR_ENCRYPTION, CERT_FILE, CERT_SIGN_STAMP) " +
				"VALUES (@param1, @param2, @param3, @param4, @param5, @param6, @param7, @param8, @param9, @param10, @param11, @param12, @param13)",
				UserId, Thumbprint ?? "", OwnerFIO ?? "", OwnerCompany ?? "", OwnerEmail ?? "", OwnerPosition ?? "", SignRights,
				dbValue(StartDate), dbValue(EndDate), dbValue(RevokeDate), IsForEncryption, dbValue(CertFile), SignStamp ?? "");
			return id;
		}
	}
}
