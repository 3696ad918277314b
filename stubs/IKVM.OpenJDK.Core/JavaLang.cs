// Stand-in for IKVM's java.lang (IKVM.OpenJDK.Core is not served by any registry):
// Integer, NumberFormatException and StringBuilder with the members the code calls, over System types.
namespace java.lang
{
	public class NumberFormatException : System.FormatException
	{
		public NumberFormatException(string message) : base(message) { }
	}

	public sealed class Integer
	{
		private readonly int value;

		public Integer(int value) { this.value = value; }

		public Integer(string s) { value = parseInt(s); }

		public static int parseInt(string s)
		{
			int result;
			// Java's parseInt also reads decimal digits from other Unicode scripts, while the .NET
			// parse used here accepts only ASCII 0 to 9.
			if (s == null || !int.TryParse(s, System.Globalization.NumberStyles.AllowLeadingSign, System.Globalization.CultureInfo.InvariantCulture, out result))
				throw new NumberFormatException("For input string: \"" + s + "\"");
			return result;
		}

		public int intValue() { return value; }

		public override string ToString() { return value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
	}

	public sealed class StringBuilder
	{
		private readonly System.Text.StringBuilder sb = new System.Text.StringBuilder();

		public StringBuilder append(string s) { sb.Append(s ?? "null"); return this; }

		public StringBuilder append(int i) { sb.Append(i.ToString(System.Globalization.CultureInfo.InvariantCulture)); return this; }

		public StringBuilder append(char c) { sb.Append(c); return this; }

		public StringBuilder append(object o) { sb.Append(o == null ? "null" : o.ToString()); return this; }

		public string toString() { return sb.ToString(); }

		public override string ToString() { return sb.ToString(); }
	}
}
