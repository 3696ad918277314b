using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using MelveLin.util;

namespace CourierPluginSverka.util
{
	/// <summary>
	/// Lookups loaded lazily from a cp1251 file into static dictionaries keyed
	/// exchange_transaction_document code.
	/// </summary>
	public class SverkaReference
	{
		protected static Dictionary<string, string> subjects;
		protected static Dictionary<string, string> descriptions;

		/// <summary>
		/// получить содержимое поля СубъектСообщения по переданному имени файла ПУИ
		/// </summary>
		/// <returns>The subject.</returns>
		/// <param name="filename">Имя файла.</param>
		public static string getSubject(string filename)
		{
			// разбираем имя файла
			string[] parts = Path.GetFileNameWithoutExtension(filename).Split("_".ToCharArray());
			// Needs at least seven underscore-separated parts in the name; fewer throws
			// IndexOutOfRangeException.
			string ExcCd = parts[4];
			string TrsCd = parts[5];
			string DocCd = parts[6];
			if (subjects == null)
			{
				loadReference();
			}
			// Unknown keys are only logged, giving the bare prefix "SVERKA-".
			string res = "SVERKA-";
			string key = ExcCd + "_" + TrsCd + "_" + DocCd;

			if (subjects.ContainsKey(key)) 
				res += subjects[key];
			else
				RennefenLogger.warn("Не удалось подобрать сабжект для " + key);
			return res;

		}

		/// <summary>
		/// Метод получения описания вложения по коду обмена, коду транзакции и коду вида документа. 
		/// </summary>
		/// <returns>описание.</returns>
		/// <param name="exchangeCode">Код обмена.</param>
		/// <param name="transCode">Код транзакции.</param>
		/// <param name="docCode">Код вида документа.</param>
		public static string getDescription(string exchangeCode, string transCode, string docCode)
		{
			// Both lookups check only subjects, which is assigned after descriptions is filled.
			if (subjects == null)
			{
				loadReference();
			}
			string res = "";
			string key = exchangeCode + "_" + transCode + "_" + docCode;
			if (descriptions.ContainsKey(key)) res += descriptions[key];
			else RennefenLogger.warn("Не удалось подобрать описание для " + key);
			return res;
		}


		private static void loadReference()
		{
			Dictionary<string, string> subjs = new Dictionary<string, string>();
			lock (subjs)
			{
				Dictionary<string, string> descrs = new Dictionary<string, string>();
				// Path is relative to the current working directory.
				string[] lines = File.ReadAllLines("ref/SverkaCodesAndTypes.txt", Encoding.GetEncoding(1251));
				foreach (string line in lines)
				{
					if (line == "") continue;
					string[] splits = line.Split(";".ToCharArray());
					// Each line needs at least seven ';' fields: key from fields 0, 2 and 4,
					// subject from 5 and 3, description from 6.
					string key = splits [ 0] + "_" + splits [ 2] + "_" + splits [ 4];
					string subj = splits [ 5]  + "-"  + splits [ 3];
					string descr = splits [ 6];
					try
					{
	                    // On a duplicate key the first entry is kept and the error logged.
	                    subjs.Add(key, subj);
	                    descrs.Add(key, descr);
					}
					catch (Exception e)
					{
						RennefenLogger.warn("Ошибка добавления ключа в справочник " + key + ": " + e.Message);
					}
 				}
				descriptions = descrs;
				subjects = subjs;
			}
		}
	}
}
