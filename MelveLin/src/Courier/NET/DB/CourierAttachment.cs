/*
 * Stores document attachments as DOC_ATTACHMENTS rows, with the content kept in the document
 * filestore under a name built from the row key. A new attachment must be inserted before setFile
 * is called, because StoreFileName includes Id. Readers use getFile, getFileStream or
 * getFileToTmp, and all of them resolve the same store name. delete removes the signature rows
 * first, then the stored file, then the row itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Courier.NET.engine;

namespace Courier.NET.DB
{
	/// <summary>
	/// Вложение документа: запись DOC_ATTACHMENTS, файл - в хранилище документов
	/// </summary>
	public class CourierAttachment : AGenericDBRecord
	{
		/// <summary>
		/// Values stored in attDocType to mark the kind of attachment.
		/// </summary>
		public const string ATTACHMENT_TYPE_APPINDX = "приложение";
		public const string ATTACHMENT_TYPE_DOVERENNOST = "доверенность";

		protected override string TableName { get { return "DOC_ATTACHMENTS"; } }
		protected override string IdColumn { get { return "ATT_ID"; } }

		public int DocId { get; set; }
		public string FileName { get; set; }
		public string attDocType { get; set; }
		public string GUID { get; set; }
		public long Size { get; set; }
		public DateTime? CreateDate { get; set; }

		protected override void readFields()
		{
			base.readFields();
			// A missing ATT_DOC_ID or ATT_SIZE is read as 0 rather than left null.
			DocId = fieldInt("ATT_DOC_ID") ?? 0;
			FileName = fieldStr("ATT_FILENAME");
			attDocType = fieldStr("ATT_DOC_TYPE");
			GUID = fieldStr("ATT_GUID");
			Size = fieldInt("ATT_SIZE") ?? 0;
			CreateDate = fieldDate("ATT_CREATE_DATE");
		}

		public static CourierAttachment get(string where, params object[] parameters)
		{
			return get<CourierAttachment>(where, parameters);
		}

		public static List<CourierAttachment> getAll(string where, string orderBy, params object[] parameters)
		{
			return getAll<CourierAttachment>(where, orderBy, parameters);
		}

		/// <summary>
		/// Имя файла вложения в хранилище документа
		/// </summary>
		public string StoreFileName
		{
			// Example: Id 15 and FileName "a.pdf" give "att15_a.pdf". Changing FileName after the
			// file is written means the existing file is no longer found under the new name.
			get { return "att" + Id + "_" + FileName; }
		}

		public int insert()
		{
			// The GUID (32 upper-case hex digits) and the creation time are filled only when
			// unset, so values set by the caller are kept.
			if (String.IsNullOrEmpty(GUID)) GUID = Guid.NewGuid().ToString("N").ToUpper();
			if (CreateDate == null) CreateDate = DateTime.Now;
			id = executeInsert("INSERT INTO DOC_ATTACHMENTS (ATT_DOC_ID, ATT_FILENAME, ATT_DOC_TYPE, ATT_GUID, ATT_SIZE, ATT_CREATE_DATE) VALUES (@param1, @param2, @param3, @param4, @param5, @param6)",
				DocId, FileName ?? "", attDocType ?? "", GUID, Size, CreateDate);
			return id;
		}

		public void update()
		{
			// ATT_CREATE_DATE is not part of this statement, so the stored creation time never
			// changes on update.
			executeNonQuery("UPDATE DOC_ATTACHMENTS SET ATT_DOC_ID=@param1, ATT_FILENAME=@param2, ATT_DOC_TYPE=@param3, ATT_GUID=@param4, ATT_SIZE=@param5 WHERE ATT_ID=@param6",
				DocId, FileName ?? "", attDocType ?? "", GUID ?? "", Size, Id);
		}

		/// <summary>
		/// Удалить вложение, его подписи и файл
		/// </summary>
		public override void delete()
		{
			// Signature rows for this attachment go first. If no filestore is current, the file is
			// left in place but the row is still deleted.
			executeNonQuery("DELETE FROM DOC_SIGNATURES WHERE DS_ATT_ID=@param1", Id);
			ICourierFilestore fs = CourierFilestore.Current;
			if (fs != null) fs.deleteFile(DocId, StoreFileName);
			base.delete();
		}

		/// <summary>
		/// Записать содержимое вложения в хранилище
		/// </summary>
		public void setFile(byte[] content)
		{
			CourierFilestore.Current.writeFile(DocId, StoreFileName, content ?? new byte[0]);
			// Size changes only in memory here; attachFile sets Size before insert so the stored
			// row gets it. A null content writes an empty file and gives Size 0.
			Size = content == null ? 0 : content.Length;
		}

		public byte[] getFile()
		{
			return CourierFilestore.Current.readFile(DocId, StoreFileName, false);
		}

		public Stream getFileStream()
		{
			byte[] b = getFile();
			// Returns null when the store returns no bytes, instead of an empty stream.
			return b == null ? null : new MemoryStream(b);
		}

		/// <summary>
		/// Сохранить вложение во временную папку под своим именем; возвращает путь
		/// </summary>
		public string getFileToTmp()
		{
			// Each attachment gets its own folder keyed by Id, so same-named files from different
			// attachments do not collide. Path.GetFileName drops any directory part of FileName,
			// and WriteAllBytes overwrites an earlier copy.
			string dir = Path.Combine(Path.GetTempPath(), "courier_att_" + Id);
			Directory.CreateDirectory(dir);
			string path = Path.Combine(dir, Path.GetFileName(FileName));
			File.WriteAllBytes(path, getFile() ?? new byte[0]);
			return path;
		}

		public List<CourierSignature> getSignatures()
		{
			return getAll<CourierSignature>("DS_ATT_ID=@param1", "DS_ID", Id);
		}
	}
}
