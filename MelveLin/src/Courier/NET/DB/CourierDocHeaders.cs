/*
 * Maps DOC_HEADERS rows, each a named value attached to a document by HEADER_DOC_ID, and inserts
 * or updates them one at a time.
 */
using System;

namespace Courier.NET.DB
{
	/// <summary>
	/// Заголовок документа (DOC_HEADERS): имя и значение
	/// </summary>
	public class CourierDocHeaders : AGenericDBRecord
	{
		protected override string TableName { get { return "DOC_HEADERS"; } }
		protected override string IdColumn { get { return "HEADER_ID"; } }

		public int DocId { get; set; }
		public string Name { get; set; }
		public string headerValue { get; set; }

		protected override void readFields()
		{
			base.readFields();
			DocId = fieldInt("HEADER_DOC_ID") ?? 0;
			Name = fieldStr("HEADER_NAME");
			headerValue = fieldStr("HEADER_VALUE");
		}

		public int insert()
		{
			id = executeInsert("INSERT INTO DOC_HEADERS (HEADER_DOC_ID, HEADER_NAME, HEADER_VALUE) VALUES (@param1, @param2, @param3)", DocId, Name ?? "", headerValue ?? "");
			return id;
		}

		public void update()
		{
			// Only the value changes, matched by HEADER_ID; the name and owning document stay as
			// they were.
			executeNonQuery("UPDATE DOC_HEADERS SET HEADER_VALUE=@param1 WHERE HEADER_ID=@param2", headerValue ?? "", Id);
		}
	}
}
