using System;
using System.Collections.Generic;

namespace Courier.NET.DB
{
	/// <summary>
	/// Справочники программы (таблица REFERENCE), по категориям
	/// </summary>
	public class CourierReference
	{
		public CourierReference() { }

		public CourierReference(MelveLin.engine.GenericArmEngine engine) { }

		/// <summary>
		/// Запись категории по ключу или null
		/// </summary>
		public CourierRefEntry get(string key, string category)
		{
			CourierRefEntry e = AGenericDBRecord.get<CourierRefEntry>("REF_CATEGORY=@param1 AND REF_KEY=@param2", category, key);
			return e;
		}

		/// <summary>
		/// Значение записи категории по ключу или null
		/// </summary>
		public string getValue(string key, string category)
		{
			CourierRefEntry e = get(key, category);
			return e == null ? null : e.Value;
		}

		public string getColValueByCode(string category, string key, string column) { CourierRefEntry e = get(key, category); return e == null ? "" : e.getColumnValue(column); }

		public List<CourierRefEntry> getAllEntries(string category)
		{
			return getAllEntries(category, "", "REF_KEY");
		}

		public List<CourierRefEntry> getAllEntries(string category, string where)
		{
			return getAllEntries(category, where, "REF_KEY");
		}

		/// <summary>
		/// Записи категории с дополнительным условием where, в порядке orderBy
		/// </summary>
		public List<CourierRefEntry> getAllEntries(string category, string where, string orderBy)
		{
			string w = "REF_CATEGORY=@param1";
			if (!String.IsNullOrEmpty(where)) w += " AND (" + where + ")";
			return AGenericDBRecord.getAll<CourierRefEntry>(w, String.IsNullOrEmpty(orderBy) ? "REF_KEY" : orderBy, category);
		}

		/// <summary>
		/// Имена категорий справочника
		/// </summary>
		public List<string> getCategories()
		{
			List<string> res = new List<string>();
			foreach (MelveLin.DB.GenericDBRecord r in AGenericDBRecord.select<MelveLin.DB.GenericDBRecord>("SELECT DISTINCT REF_CATEGORY FROM REFERENCE ORDER BY REF_CATEGORY"))
				res.Add(Convert.ToString(r.dbFields["REF_CATEGORY"]));
			return res;
		}
	}
}
