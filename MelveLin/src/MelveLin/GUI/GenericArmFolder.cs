using System;
using Courier.NET.DB;

namespace MelveLin.GUI
{
	/// <summary>
	/// Папка АРМа: имя, заголовок, значки, запрос документов папки и запрос счетчика
	/// </summary>
	public class GenericArmFolder
	{
		public string name;
		public string title;
		public string iconName;
		public string iconNameSelected;
		public string url;
		/// <summary>
		/// Текст уведомления, когда в папке есть документы (пусто - не уведомлять)
		/// </summary>
		public string NotEmptyNotification;
		public string sqlQuery;
		public string sqlQueryHotCount;

		/// <summary>
		/// Запрос документов папки с подставленными переменными
		/// </summary>
		public string getResolvedQuery()
		{
			return GenericArmFolders.resolveVariables(sqlQuery);
		}

		public override string ToString()
		{
			return String.IsNullOrEmpty(title) ? name : title;
		}
	}
}
