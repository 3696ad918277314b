/*
 * Maps a ROLES row whose granted actions are kept as one comma-separated column, split on read and
 * joined on insert; isActionGranted is an exact, case-sensitive membership test.
 */
using System;
using System.Collections.Generic;

namespace Courier.NET.DB
{
	/// <summary>
	/// Роль пользователя (ROLES): список разрешенных действий
	/// </summary>
	public class CourierUserRole : AGenericDBRecord
	{
		protected override string TableName { get { return "ROLES"; } }
		protected override string IdColumn { get { return "ROLE_ID"; } }

		public string Name { get; set; }
		public List<string> grantedActions { get; set; }

		public CourierUserRole()
		{
			// Until fields are read, the list is empty and every action is refused.
			grantedActions = new List<string>();
		}

		protected override void readFields()
		{
			base.readFields();
			Name = fieldStr("ROLE_NAME");
			// Empty entries are dropped but not trimmed, so " EDIT" does not match "EDIT".
			grantedActions = new List<string>((fieldStr("ROLE_ACTIONS") ?? "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
		}

		public bool isActionGranted(string action)
		{
			return grantedActions.Contains(action);
		}

		public int insert()
		{
			id = executeInsert("INSERT INTO ROLES (ROLE_NAME, ROLE_ACTIONS) VALUES (@param1, @param2)", Name ?? "", String.Join(",", grantedActions.ToArray()));
			return id;
		}
	}
}
