/*
 * Maps a USERS row and navigates from a user to its abonent, certificates, role and groups through
 * the base class get and getAll lookups. CurrentLogin asks the partial engineUser hook and yields
 * null when it supplies no user. Encryption certificate choice keeps only unrevoked, unexpired
 * certificates and prefers those marked for encryption. The admin check compares the database role
 * that Adapter reports for the login.
 */
using System;
using System.Collections.Generic;

namespace Courier.NET.DB
{
	/// <summary>
	/// Пользователь программы (USERS), привязанный к абоненту
	/// </summary>
	public partial class CourierUser : AGenericDBRecord
	{
		protected override string TableName { get { return "USERS"; } }
		protected override string IdColumn { get { return "USER_ID"; } }

		public string login { get; set; }
		public string name { get; set; }
		public string email { get; set; }
		public string phone { get; set; }
		public string position { get; set; }
		public int abnId { get; set; }
		public int? roleId { get; set; }
		public bool isDeleted { get; set; }

		/// <summary>
		/// Логин текущего пользователя программы (null, если его нет)
		/// </summary>
		public static string CurrentLogin
		{
			get
			{
				CourierUser u = null;
				// If engineUser has no body, u stays null and CurrentLogin is null.
				engineUser(ref u);
				return u == null ? null : u.login;
			}
		}

		/// <summary>
		/// Текущий пользователь движка (CourierUser.Engine.cs)
		/// </summary>
		static partial void engineUser(ref CourierUser u);

		protected override void readFields()
		{
			base.readFields();
			login = fieldStr("USER_LOGIN");
			name = fieldStr("USER_NAME");
			email = fieldStr("USER_EMAIL");
			phone = fieldStr("USER_PHONE");
			position = fieldStr("USER_POSITION");
			// A missing abonent id reads as 0, while roleId stays null when the column is empty.
			abnId = fieldInt("USER_ABN_ID") ?? 0;
			roleId = fieldInt("USER_ROLE_ID");
			isDeleted = fieldBool("USER_DELETED");
		}

		public int insert()
		{
			// Null text is stored as an empty string; roleId goes through dbValue so a missing
			// role is stored as NULL.
			id = executeInsert("INSERT INTO USERS (USER_LOGIN, USER_NAME, USER_EMAIL, USER_PHONE, USER_POSITION, USER_ABN_ID, USER_ROLE_ID, USER_DELETED) " +
				"VALUES (@param1, @param2, @param3, @param4, @param5, @param6, @param7, @param8)",
				login ?? "", name ?? "", email ?? "", phone ?? "", position ?? "", abnId, dbValue(roleId), isDeleted);
			return id;
		}

		public void update()
		{
			executeNonQuery("UPDATE USERS SET USER_LOGIN=@param1, USER_NAME=@param2, USER_EMAIL=@param3, USER_PHONE=@param4, USER_POSITION=@param5, USER_ABN_ID=@param6, " +
				"USER_ROLE_ID=@param7, USER_DELETED=@param8 WHERE USER_ID=@param9",
				login ?? "", name ?? "", email ?? "", phone ?? "", position ?? "", abnId, dbValue(roleId), isDeleted, Id);
		}

		/// <summary>
		/// Прочитать не удаленного пользователя абонента abnId по логину
		/// </summary>
		/// <returns>true, если пользователь есть</returns>
		public bool getByLogin(string userLogin, int abnId)
		{
			// Only non-deleted users of that abonent match; a null login searches for an empty
			// one.
			CourierUser u = get<CourierUser>("USER_LOGIN=@param1 AND USER_ABN_ID=@param2 AND USER_DELETED=@param3", userLogin ?? "", abnId, false);
			if (u == null) return false;
			// The found row is copied into this object and read again, so this instance takes that
			// user's values; on false this object is left unchanged.
			dbFields = u.dbFields;
			readFields();
			return true;
		}

		public CourierAbonent getAbonent()
		{
			return get<CourierAbonent>("ABN_ID=@param1", abnId);
		}

		public List<CourierCert> getCertificates()
		{
			// Ordered by CERT_ID, so getCryptCert picks the lowest id among the candidates.
			return getAll<CourierCert>("CERT_USER_ID=@param1", "CERT_ID", Id);
		}

		/// <summary>
		/// Действующий сертификат шифрования пользователя (или первый действующий), иначе null
		/// </summary>
		public CourierCert getCryptCert()
		{
			List<CourierCert> l = getCertificatesForCrypting();
			return l.Count > 0 ? l[0] : null;
		}

		public List<CourierCert> getCertificatesForCrypting()
		{
			// A certificate without EndDate never expires here; the end date is compared with
			// local time.
			List<CourierCert> all = getCertificates().FindAll(c => !c.IsRevoked && (!c.EndDate.HasValue || c.EndDate.Value >= DateTime.Now));
			List<CourierCert> enc = all.FindAll(c => c.IsForEncryption);
			// Example: if A is for encryption and B is not, and both are valid, the result is [A];
			// with only B valid it is [B]; with none, an empty list and getCryptCert returns null.
			return enc.Count > 0 ? enc : all;
		}

		public CourierUserRole getUserRole()
		{
			// With no role id, null is returned without a query.
			return roleId.HasValue ? get<CourierUserRole>("ROLE_ID=@param1", roleId.Value) : null;
		}

		/// <summary>
		/// Роль пользователя на уровне БД
		/// </summary>
		public string getUserDBRole()
		{
			return Adapter.getDBUserRole(login);
		}

		/// <summary>
		/// Администратор БД (роль db_owner)
		/// </summary>
		public bool isAdmin()
		{
			// Any other role name, or null, gives false.
			return getUserDBRole() == "db_owner";
		}

		public List<CourierUserGroup> getUserGroups()
		{
			// Groups are found through the USER_GROUPS link table, queried anew on each call.
			return getAll<CourierUserGroup>("GRP_ID IN (SELECT UG_GRP_ID FROM USER_GROUPS WHERE UG_USER_ID=@param1)", "GRP_ID", Id);
		}

		public bool isUserInGroup(int groupId)
		{
			return getUserGroups().Exists(g => g.Id == groupId);
		}

		/// <summary>
		/// Пользователь в группе; группа не задана (null) - ограничения нет
		/// </summary>
		public bool isUserInGroup(CourierUserGroup group)
		{
			// A null group means no restriction, so the check passes.
			return group == null || isUserInGroup(group.Id);
		}
	}
}
