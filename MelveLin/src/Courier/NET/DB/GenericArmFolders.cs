using System;
using System.Collections.Generic;
using System.Xml;
using MelveLin.GUI;

namespace Courier.NET.DB
{
	/// <summary>
	/// Папки АРМа (по имени) и переменные их запросов: ${V_OUT_DOCS}, ${V_IN_DOCS}, ${V_DOCS} - выборки документов с их типами
	/// (исходящие и входящие - еще и с абонентом другой стороны, получателем или отправителем: ABN_CODE, ABN_NAME ...)
	/// </summary>
	public class GenericArmFolders
	{
		public static readonly Dictionary<string, string> Variables = new Dictionary<string, string>
		{
			{ "V_DOCS", "(SELECT * FROM DOCS LEFT OUTER JOIN DOC_TYPES ON DOC_TYPE_ID=DT_ID) V_DOCS" },
			{ "V_OUT_DOCS", "(SELECT * FROM DOCS LEFT OUTER JOIN DOC_TYPES ON DOC_TYPE_ID=DT_ID LEFT OUTER JOIN ABONENTS ON DOC_RECIPIENT_ABN_ID=ABN_ID WHERE DOC_INCOMING=0) V_OUT_DOCS" },
			{ "V_IN_DOCS", "(SELECT * FROM DOCS LEFT OUTER JOIN DOC_TYPES ON DOC_TYPE_ID=DT_ID LEFT OUTER JOIN ABONENTS ON DOC_SENDER_ABN_ID=ABN_ID WHERE DOC_INCOMING=1) V_IN_DOCS" },
		};

		private readonly List<GenericArmFolder> folders = new List<GenericArmFolder>();

		public List<GenericArmFolder> Items { get { return folders; } }

		/// <summary>
		/// Подставить в запрос переменные ${ИМЯ}; неизвестные остаются как есть
		/// </summary>
		public static string resolveVariables(string query)
		{
			if (query == null) return null;
			foreach (KeyValuePair<string, string> v in Variables)
				query = query.Replace("${" + v.Key + "}", v.Value);
			return query;
		}

		public void add(GenericArmFolder folder)
		{
			folders.Add(folder);
		}

		/// <summary>
		/// Папка по имени или null
		/// </summary>
		public GenericArmFolder getFolder(string name)
		{
			return folders.Find(f => String.Equals(f.name, name, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// Загрузить папки из XML: элементы folder с атрибутами name, title, icon, iconSelected, url,
		/// notEmptyNotification и дочерними элементами query и hotCountQuery
		/// </summary>
		public void load(XmlDocument xml)
		{
			foreach (XmlElement e in xml.GetElementsByTagName("folder"))
			{
				GenericArmFolder f = new GenericArmFolder();
				f.name = e.GetAttribute("name");
				f.title = e.GetAttribute("title");
				f.iconName = e.GetAttribute("icon");
				f.iconNameSelected = e.HasAttribute("iconSelected") ? e.GetAttribute("iconSelected") : f.iconName;
				f.url = e.GetAttribute("url");
				f.NotEmptyNotification = e.GetAttribute("notEmptyNotification");
				XmlNode q = e.SelectSingleNode("query");
				if (q != null) f.sqlQuery = q.InnerText.Trim();
				XmlNode h = e.SelectSingleNode("hotCountQuery");
				if (h != null) f.sqlQueryHotCount = h.InnerText.Trim();
				add(f);
			}
		}
	}
}
