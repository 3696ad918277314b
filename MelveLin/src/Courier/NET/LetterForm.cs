using System.IO;
using System.Text.RegularExpressions;

namespace Courier.NET
{
	/// <summary>
	/// Правила вложений неформализованного письма в налоговый орган: формализованная отчетность
	/// (файлы старого формата МНС O…_…txt, XML-файлы NO_/NP_) письмом не отправляется.
	/// </summary>
	public class LetterForm
	{
		/// <summary>
		/// Имя файла формализованной отчетности старого формата МНС (как в импорте NALOG)
		/// </summary>
		public static readonly Regex OldMNSFileNameMask = new Regex(@"^O(\d{12}|\d{10}_\d{9})_\d{8}_\d{2}_\d{8}\.TXT$", RegexOptions.IgnoreCase);

		public static bool isFileAttachable(string file)
		{
			if (!File.Exists(file) || new FileInfo(file).Length == 0)
				return false;
			string name = Path.GetFileName(file).ToUpper();
			return !OldMNSFileNameMask.IsMatch(name) && !(name.EndsWith(".XML") && (name.StartsWith("NO_") || name.StartsWith("NP_")));
		}
	}
}
