/*
 * Holds one format-check finding: code, description and position. Null strings are stored as "".
 */
using com.rennefen.mns.formatchecker.intf;

namespace com.rennefen.mns.xmlchecker
{
	/// <summary>
	/// A format check finding. DocName is the checked document (or rule) the error belongs to.
	/// </summary>
	public class MNSFormatError : IMNSFormatError
	{
		public string DocName { get; private set; }
		public bool IsWarning { get; private set; }
		private readonly string code;
		private readonly string desc;
		private readonly int line;
		private readonly int col;

		/// <summary>
		/// Column 0 and not a warning.
		/// </summary>
		public MNSFormatError(string docName, string code, string desc, int line)
			: this(docName, code, desc, line, 0, false)
		{
		}

		public MNSFormatError(string docName, string code, string desc, int line, int col, bool isWarning)
		{
			DocName = docName ?? "";
			this.code = code ?? "";
			this.desc = desc ?? "";
			this.line = line;
			this.col = col;
			IsWarning = isWarning;
		}

		public string getErrorCode() { return code; }

		public string getErrorDesc() { return desc; }

		public int getErrorLine() { return line; }

		public int getErrorCol() { return col; }

		public override string ToString()
		{
			return (line > 0 ? "(" + line + ":" + col + ") " : "") + (code.Length > 0 ? code + ": " : "") + desc;
		}
	}
}
