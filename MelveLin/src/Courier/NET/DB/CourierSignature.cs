/*
 * Maps one DOC_SIGNATURES row onto properties and writes them back. readFields copies columns
 * after the base class has loaded the row, init fills a new signature from a certificate, and
 * insert and update bind the properties to positional @paramN parameters. Nullable ids and the
 * file go through dbValue, while null text is stored as an empty string.
 */
using System;
using System.Data.Common;

namespace Courier.NET.DB
{
	/// <summary>
	/// Подпись документа или вложения (DOC_SIGNATURES)
	/// </summary>
	public class CourierSignature : AGenericDBRecord
	{
		protected override string TableName { get { return "DOC_SIGNATURES"; } }
		protected override string IdColumn { get { return "DS_ID"; } }

		public CourierSignature() { }
		public CourierSignature(DbConnection conn) { }

		public int DocId { get; set; }
		public int? AttId { get; set; }
		public int? RelatedDocId { get; set; }
		public string FIO { get; set; }
		public string CertThumbprint { get; set; }
		public int Flags { get; set; }
		public byte[] File { get; set; }
		public DateTime? SignDate { get; set; }

		protected override void readFields()
		{
			base.readFields();
			// A missing document id or flags value reads as 0; the other nullable columns stay
			// null.
			DocId = fieldInt("DS_DOC_ID") ?? 0;
			AttId = fieldInt("DS_ATT_ID");
			RelatedDocId = fieldInt("DS_REL_DOC_ID");
			FIO = fieldStr("DS_FIO");
			CertThumbprint = fieldStr("DS_CERT_THUMBPRINT");
			Flags = fieldInt("DS_FLAGS") ?? 0;
			File = fieldBytes("DS_FILE");
			SignDate = fieldDate("DS_DATE");
		}

		/// <summary>
		/// Заполнить подпись по сертификату
		/// </summary>
		public void init(int docId, int? attId, int? relatedDocId, CourierCert cert, byte[] file)
		{
			DocId = docId;
			AttId = attId;
			RelatedDocId = relatedDocId;
			File = file;
			// Without a certificate, FIO, thumbprint and Flags keep whatever values they already
			// had.
			if (cert != null)
			{
				FIO = cert.OwnerFIO;
				CertThumbprint = cert.Thumbprint;
				Flags = cert.SignRights;
			}
		}

		public int insert()
		{
			// The local time is stamped only when no date was set, so an explicit SignDate is
			// kept.
			if (SignDate == null) SignDate = DateTime.Now;
			// Values must follow the column list as @param1..@param8; the returned key goes into
			// id so that a later update targets the new row.
			id = executeInsert("INSERT INTO DOC_SIGNATURES (DS_DOC_ID, DS_ATT_ID, DS_REL_DOC_ID, DS_FIO, DS_CERT_THUMBPRINT, DS_FLAGS, DS_FILE, DS_DATE) VALUES (@param1, @param2, @param3, @param4, @param5, @param6, @param7, @param8)",
				DocId, dbValue(AttId), dbValue(RelatedDocId), FIO ?? "", CertThumbprint ?? "", Flags, dbValue(File), SignDate);
			return id;
		}

		public void insertNoReturns()
		{
			insert();
		}

		public void update()
		{
			// DS_DATE is not written, so the sign date stays as inserted; Id in @param8 selects
			// the row.
			executeNonQuery("UPDATE DOC_SIGNATURES SET DS_DOC_ID=@param1, DS_ATT_ID=@param2, DS_REL_DOC_ID=@param3, DS_FIO=@param4, DS_CERT_THUMBPRINT=@param5, DS_FLAGS=@param6, DS_FILE=@param7 WHERE DS_ID=@param8",
				DocId, dbValue(AttId), dbValue(RelatedDocId), FIO ?? "", CertThumbprint ?? "", Flags, dbValue(File), Id);
		}
	}
}
