using System;
using System.Xml;

namespace Courier.NET.DB
{
	/// <summary>
	/// Запись справочника (REFERENCE): категория, ключ, значение и дополнительные значения
	/// </summary>
	public class CourierRefEntry : AGenericDBRecord
	{
		protected override string TableName { get { return "REFERENCE"; } }
		protected override string IdColumn { get { return "REF_ID"; } }

		protected CourierReference reference;

		public CourierRefEntry() { }
		public CourierRefEntry(CourierReference reference) { this.reference = reference; }

		public string category { get; set; }
		public string Key { get; set; }
		public string Value { get; set; }
		public string Val2 { get; set; }
		public string Val3 { get; set; }
		public string Val4 { get; set; }
		/// <summary>
		/// Прочие колонки записи справочника XML-ом (элемент на колонку)
		/// </summary>
		public string ExtData { get; set; }

		protected override void readFields()
		{
			base.readFields();
			category = fieldStr("REF_CATEGORY");
			Key = fieldStr("REF_KEY");
			Value = fieldStr("REF_VALUE");
			Val2 = fieldStr("REF_VAL2");
			Val3 = fieldStr("REF_VAL3");
			Val4 = fieldStr("REF_VAL4");
			ExtData = fieldStr("REF_EXT");
		}

		/// <summary>
		/// Значение колонки записи: поле выборки или элемент дополнительных данных (с именем колонки или
		/// &lt;Column Name="колонка"&gt;, как пишет их окно справочника); пустая строка, если нет
		/// </summary>
		public string getColumnValue(string column)
		{
			object v = field(column);
			if (v != null) return Convert.ToString(v);
			if (!String.IsNullOrEmpty(ExtData))
			{
				XmlDocument x = new XmlDocument();
				x.LoadXml("<R>" + ExtData + "</R>");
				foreach (XmlNode n in x.DocumentElement.ChildNodes)
					if (n is XmlElement && (n.Name == column || ((XmlElement)n).GetAttribute("Name") == column)) return n.InnerText;
			}
			return "";
		}

		/// <summary>
		/// Записать ключ, значения и дополнительные данные записи
		/// </summary>
		public void update()
		{
			executeNonQuery("UPDATE REFERENCE SET REF_KEY=@param1, REF_VALUE=@param2, REF_VAL2=@param3, REF_VAL3=@param4, REF_VAL4=@param5, REF_EXT=@param6 WHERE REF_ID=@param7",
				Key ?? "", Value ?? "", Val2 ?? "", Val3 ?? "", Val4 ?? "", ExtData ?? "", Id);
		}

		public int insert()
		{
			id = executeInsert("INSERT INTO REFERENCE (REF_CATEGORY, REF_KEY, REF_VALUE, REF_VAL2, REF_VAL3, REF_VAL4, REF_EXT) VALUES (@param1, @param2, @param3, @param4, @param5, @param6, @param7)",
				category ?? "", Key ?? "", Value ?? "", Val2 ?? "", Val3 ?? "", Val4 ?? "", ExtData ?? "");
			return id;
		}

		/// <summary>
		/// Обновить запись с тем же ключом в категории или добавить новую
		/// </summary>
		public void insertOrUpdate()
		{
			object existing = executeScalar("SELECT MIN(REF_ID) FROM REFERENCE WHERE REF_CATEGORY=@param1 AND REF_KEY=@param2", category ?? "", Key ?? "");
			if (existing == null) { insert(); return; }
			id = Convert.ToInt32(existing);
			executeNonQuery("UPDATE REFERENCE SET REF_VALUE=@param1, REF_VAL2=@param2, REF_VAL3=@param3, REF_VAL4=@param4, REF_EXT=@param5 WHERE REF_ID=@param6",
				Value ?? "", Val2 ?? "", Val3 ?? "", Val4 ?? "", ExtData ?? "", id);
		}

		public override void delete()
		{
			if (Id != 0) base.delete();
			else executeNonQuery("DELETE FROM REFERENCE WHERE REF_CATEGORY=@param1 AND REF_KEY=@param2", category ?? "", Key ?? "");
		}
	}
}
