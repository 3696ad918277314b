/*
 * Maps a GROUPS row whose allowed document types live in one comma-separated column, split into a
 * list on read and joined back on insert and update.
 */
using System;
using System.Collections.Generic;

namespace Courier.NET.DB
{
	/// <summary>
	/// Группа доступа пользователей (GROUPS): тип абонента и разрешенные типы документов
	/// </summary>
	public class CourierUserGroup : AGenericDBRecord
	{
		protected override string TableName { get { return "GROUPS"; } }
		protected override string IdColumn { get { return "GRP_ID"; } }

		public string Name { get; set; }
		public string AbnType { get; set; }
		public List<string> AllowedGroupDocTypes { get; set; }

		public CourierUserGroup()
		{
			// Starts with an empty list so insert and update can join it without a null check.
			AllowedGroupDocTypes = new List<string>();
		}

		protected override void readFields()
		{
			base.readFields();
			Name = fieldStr("GRP_NAME");
			AbnType = fieldStr("GRP_ABN_TYPE");
			// Example: "IN,OUT,,X" gives [IN, OUT, X] and a NULL column gives an empty list;
			// entries are not trimmed, so " OUT" keeps its space.
			AllowedGroupDocTypes = new List<string>((fieldStr("GRP_DOC_TYPES") ?? "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
		}

		public int insert()
		{
			id = executeInsert("INSERT INTO GROUPS (GRP_NAME, GRP_ABN_TYPE, GRP_DOC_TYPES) VALUES (@param1, @param2, @param3)",
				Name ?? "", AbnType ?? "", String.Join(",", AllowedGroupDocTypes.ToArray()));
			return id;
		}

		public void update()
		{
			executeNonQuery("UPDATE GROUPS SET GRP_NAME=@param1, GRP_ABN_TYPE=@param2, GRP_DOC_TYPES=@param3 WHERE GRP_ID=@param4",
				Name ?? "", AbnType ?? "", String.Join(",", AllowedGroupDocTypes.ToArray()), Id);
		}
	}
}
