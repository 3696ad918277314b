/*
 * Converts tax-period codes (a period number or two-character code, a period type and a year) into
 * period start and end dates and into Russian display labels. getPeriodEnd(string) is the core: it
 * picks an end month from the type and number, then turns it into the last day of that month. The
 * int overload of getPeriodEnd goes through it. getPeriodStart mirrors its month rules for the
 * first day of a period. getReadablePeriod builds the label on its own, and the static codes
 * string set in the static constructor backs getPeriod12.
 */
using java.lang;
using java.util;

namespace com.rennefen.mns.formatchecker.util
{
	public class MNSPeriodHelper : object
	{
		/// <summary>
		/// Lookup string read by getPeriod12, where a character's position plus one is its month;
		/// it is assigned in the static constructor.
		/// </summary>
		internal static string codes;

		/// <summary>
		/// Returns the last day of the period's end month; an unknown perType keeps month 12,
		/// giving year end.
		/// </summary>
		public static Date getPeriodEnd(string perNumS, int perType, int perYear)
		{
			int periodNum = 0;
			int month = 12;
			// A non-numeric code leaves periodNum at 0, which the numeric branch below treats as
			// 1.
			try
			{
				periodNum = Integer.parseInt(perNumS);
			}
			catch (NumberFormatException)
			{
			}
			// Two-character codes starting with A to F take their month from the second character,
			// e.g. "C0" gives '0' at index 9, so month 10, and perType is not consulted.
			if (MNSPeriodHelper.isNewAlphanumericCode(perNumS))
			{
				month = MNSPeriodHelper.getPeriod12(perNumS[1]);
			}
			else
			{
				if (periodNum == 0)
				{
					periodNum = 1;
				}
				switch (perType)
				{
				case 0:
					month = 12;
					break;
				case 1:
					month = periodNum;
					break;
				// Quarter number times three gives its last month, e.g. 2 gives 6; a number above
				// 4 overshoots and is clamped to 12 below.
				case 3:
					month = periodNum * 3;
					break;
				case 6:
					month = 6;
					break;
				case 9:
					month = 9;
					break;
				case 99:
					// These codes end at the current moment instead of at a month end.
					if (periodNum == 50 || periodNum == 95 || periodNum == 96)
					{
						return new Date();
					}
					// Code 99 ends at 31 December of perYear (month index 11), or now if that is
					// still in the future.
					if (periodNum == 99)
					{
						GregorianCalendar yearEnd = new GregorianCalendar(perYear, 11, 31);
						GregorianCalendar now = new GregorianCalendar();
						if (yearEnd.before(now))
						{
							return yearEnd.getTime();
						}
						return now.getTime();
					}
					// Range rules run first and the switch below overrides particular codes; e.g.
					// 40 falls in 35 to 46 and gives 40 - 34 = 6, so June. Codes matched by
					// neither, such as 90, keep the initial 12.
					if (periodNum <= 12)
					{
						month = periodNum;
					}
					if (periodNum > 12 && periodNum <= 34)
					{
						month = 12;
					}
					if (periodNum >= 35 && periodNum <= 46)
					{
						month = periodNum - 34;
					}
					if (periodNum >= 57 && periodNum <= 68)
					{
						month = periodNum - 56;
					}
					if (periodNum >= 71 && periodNum <= 82)
					{
						month = periodNum - 70;
					}
					switch (periodNum)
					{
					case 13:
						month = 3;
						break;
					case 14:
						month = 6;
						break;
					case 15:
						month = 9;
						break;
					case 16:
						month = 12;
						break;
					case 17:
						month = 6;
						break;
					case 18:
						month = 9;
						break;
					case 20:
						month = 3;
						break;
					case 21:
						month = 3;
						break;
					case 22:
						month = 6;
						break;
					case 23:
						month = 9;
						break;
					case 24:
						month = 12;
						break;
					case 25:
						month = 3;
						break;
					case 26:
						month = 6;
						break;
					case 27:
						month = 9;
						break;
					case 28:
						month = 12;
						break;
					case 31:
						month = 6;
						break;
					case 33:
						month = 9;
						break;
					case 47:
						month = 6;
						break;
					case 48:
						month = 9;
						break;
					case 51:
						month = 3;
						break;
					case 52:
						month = 6;
						break;
					case 53:
						month = 9;
						break;
					case 54:
						month = 6;
						break;
					case 55:
						month = 9;
						break;
					case 56:
						month = 12;
						break;
					case 83:
						month = 3;
						break;
					case 84:
						month = 6;
						break;
					case 85:
						month = 9;
						break;
					case 86:
						month = 12;
						break;
					case 91:
						month = 3;
						break;
					case 92:
						month = 6;
						break;
					case 93:
						month = 9;
						break;
					}
					break;
				}
			}
			// Guards month numbers such as type 1 with code 14, which would otherwise roll into
			// the next year.
			if (month > 12)
			{
				month = 12;
			}
			// Calendar months are zero-based, hence month - 1; starting on day 1, adding a month
			// and stepping back a day lands on the last day, e.g. month 2 in a leap year gives day
			// 29.
			GregorianCalendar periodEnd = new GregorianCalendar(perYear, month - 1, 1);
			periodEnd.add(Calendar.MONTH, 1);
			periodEnd.add(Calendar.DAY_OF_MONTH, -1);
			return periodEnd.getTime();
		}

		/// <summary>
		/// True only for exactly two characters whose first is 'A' to 'F' (codes 65 to 70) in any
		/// case; null gives false.
		/// </summary>
		public static bool isNewAlphanumericCode(string s)
		{
			if (s == null || s.Length != 2)
			{
				return false;
			}
			s = s.ToUpperInvariant();
			int first = s[0];
			return first >= 65 && first <= 70;
		}

		/// <summary>
		/// 'A' gives 11 and 'B' gives 12. A character not in codes, including a lowercase letter,
		/// gives 0.
		/// </summary>
		public static int getPeriod12(char c)
		{
			return MNSPeriodHelper.codes.IndexOf(c) + 1;
		}

		/// <summary>
		/// Prepends zeros until the length reaches len, e.g. "5" with 2 gives "05"; a value already
		/// long enough is returned unchanged.
		/// </summary>
		public static string addLeadingZeros(string val, int len)
		{
			while (val.Length < len)
			{
				val = new StringBuilder().append("0").append(val).toString();
			}
			return val;
		}

		public MNSPeriodHelper()
		{
		}

		/// <summary>
		/// Returns the first day of the period's start month. Types 0, 9 and unknown types keep
		/// January, as does type 6.
		/// </summary>
		public static Date getPeriodStart(int perNum, int perType, int perYear)
		{
			int day = 1;
			int month = 1;
			if (perNum == 0)
			{
				perNum = 1;
			}
			switch (perType)
			{
			case 1:
				month = perNum;
				break;
			case 3:
				// Quarter to first month, e.g. quarter 3 gives 1 + 2 * 3 = 7, so 1 July.
				month = 1 + (perNum - 1) * 3;
				break;
			case 6:
				month = 1;
				break;
			case 99:
				// Same ranges as getPeriodEnd; codes outside them and outside the switch, such as
				// 99 or 50, start in January.
				if (perNum <= 12)
				{
					month = perNum;
				}
				if (perNum >= 35 && perNum <= 46)
				{
					month = perNum - 34;
				}
				if (perNum >= 57 && perNum <= 68)
				{
					month = perNum - 56;
				}
				if (perNum >= 71 && perNum <= 82)
				{
					month = perNum - 70;
				}
				switch (perNum)
				{
				case 26:
					month = 4;
					break;
				case 27:
					month = 7;
					break;
				case 28:
					month = 10;
					break;
				case 54:
					month = 4;
					break;
				case 55:
					month = 7;
					break;
				case 56:
					month = 10;
					break;
				case 83:
					month = 1;
					break;
				case 84:
					month = 4;
					break;
				case 85:
					month = 7;
					break;
				case 86:
					month = 10;
					break;
				}
				break;
			}
			if (month > 12)
			{
				month = 12;
			}
			return new GregorianCalendar(perYear, month - 1, day).getTime();
		}

		/// <summary>
		/// Digits and a minus sign are never A to F, so this overload always takes the numeric path
		/// of the string version.
		/// </summary>
		public static Date getPeriodEnd(int perNum, int perType, int perYear)
		{
			return MNSPeriodHelper.getPeriodEnd(new StringBuilder().append(perNum).append("").toString(), perType, perYear);
		}

		/// <summary>
		/// Builds a label such as "&lt;year&gt;г." or "II кв. &lt;year&gt;г."; types and codes not
		/// handled below keep a fallback message.
		/// </summary>
		public static string getReadablePeriod(string percode, string pertype, string peryear)
		{
			// The fallback message holds the code as passed, before an empty code is replaced by
			// "1".
			string result = new StringBuilder().append("Период не распознан (код ").append(percode).append(")").toString();
			if (percode.Length == 0)
			{
				percode = "1";
			}
			// A non-numeric pertype is treated as type 0, so only the year is shown.
			int periodType = 0;
			try
			{
				periodType = new Integer(pertype).intValue();
			}
			catch (NumberFormatException)
			{
			}
			switch (periodType)
			{
			case 0:
				result = new StringBuilder().append(peryear).append("г.").toString();
				break;
			case 1:
				// Month labels are zero-padded, e.g. code "3" gives "03.<year>г.".
				result = new StringBuilder().append(MNSPeriodHelper.addLeadingZeros(percode, 2)).append(".").append(peryear).append("г.").toString();
				break;
			case 3:
			{
				string text = "Неизвестный ";
				// A non-numeric percode, as the alphanumeric codes are, is labelled as unknown here
				// and in the half-year and type 99 branches.
				int quarter = 0;
				try
				{
					quarter = new Integer(percode).intValue();
				}
				catch (NumberFormatException)
				{
				}
				switch (quarter)
				{
				case 1:
					text = "I";
					break;
				case 2:
					text = "II";
					break;
				case 3:
					text = "III";
					break;
				case 4:
					text = "IV";
					break;
				}
				result = new StringBuilder().append(text).append(" кв. ").append(peryear).append("г.").toString();
				break;
			}
			case 6:
			{
				// String equality compares values here, so the code "02" is shown as the first
				// half; "01" parses to 1 but keeps its text in the label.
				if (percode == "02")
				{
					percode = "1";
				}
				int half = 0;
				try
				{
					half = new Integer(percode).intValue();
				}
				catch (NumberFormatException)
				{
				}
				if (half == 1 || half == 2)
				{
					result = new StringBuilder().append(percode).append("-е п/г ").append(peryear).append("г.").toString();
				}
				else
				{
					result = new StringBuilder().append("Неизвестное п/г ").append(peryear).append("г.").toString();
				}
				break;
			}
			case 9:
				result = new StringBuilder().append("9 мес. ").append(peryear).append("г.").toString();
				break;
			case 99:
				int otherCode = 0;
				try
				{
					otherCode = new Integer(percode).intValue();
				}
				catch (NumberFormatException)
				{
				}
				// Codes not listed, e.g. 47 or 0, leave the "not recognised" fallback from the
				// start of the method.
				switch (otherCode)
				{
				case 35:
					result = new StringBuilder().append("1 месяц ").append(peryear).append("г.").toString();
					break;
				case 36:
					result = new StringBuilder().append("2 месяца ").append(peryear).append("г.").toString();
					break;
				case 37:
					result = new StringBuilder().append("3 месяца ").append(peryear).append("г.").toString();
					break;
				case 38:
					result = new StringBuilder().append("4 месяца ").append(peryear).append("г.").toString();
					break;
				case 39:
					result = new StringBuilder().append("5 месяцев ").append(peryear).append("г.").toString();
					break;
				case 40:
					result = new StringBuilder().append("6 месяцев ").append(peryear).append("г.").toString();
					break;
				case 41:
					result = new StringBuilder().append("7 месяцев ").append(peryear).append("г.").toString();
					break;
				case 42:
					result = new StringBuilder().append("8 месяцев ").append(peryear).append("г.").toString();
					break;
				case 43:
					result = new StringBuilder().append("9 месяцев ").append(peryear).append("г.").toString();
					break;
				case 44:
					result = new StringBuilder().append("10 месяцев ").append(peryear).append("г.").toString();
					break;
				case 45:
					result = new StringBuilder().append("11 месяцев ").append(peryear).append("г.").toString();
					break;
				case 46:
					result = new StringBuilder().append(peryear).append("г.").toString();
					break;
				case 50:
					result = new StringBuilder().append("последний налоговый период при реорганизации (ликвидации) организации ").append(peryear).append("г.").toString();
					break;
				case 51:
					result = new StringBuilder().append("1 квартал при реорганизации (ликвидации) организации ").append(peryear).append("г.").toString();
					break;
				case 52:
					result = new StringBuilder().append("полугодие при реорганизации (ликвидации) организации ").append(peryear).append("г.").toString();
					break;
				case 53:
					result = new StringBuilder().append("9 месяцев при реорганизации (ликвидации) организации ").append(peryear).append("г.").toString();
					break;
				case 54:
					result = new StringBuilder().append("2 квартал при реорганизации (ликвидации) организации ").append(peryear).append("г.").toString();
					break;
				case 55:
					result = new StringBuilder().append("3 квартал при реорганизации (ликвидации) организации ").append(peryear).append("г.").toString();
					break;
				case 56:
					result = new StringBuilder().append("4 квартал при реорганизации (ликвидации) организации ").append(peryear).append("г.").toString();
					break;
				case 90:
					result = new StringBuilder().append("год при реорганизации (ликвидации) организации (ликвидационная отчетность) ").append(peryear).append("г.").toString();
					break;
				case 91:
					result = new StringBuilder().append("1 квартал при реорганизации (ликвидации) организации ").append(peryear).append("г.").toString();
					break;
				case 92:
					result = new StringBuilder().append("полугодие при реорганизации (ликвидации) организации ").append(peryear).append("г.").toString();
					break;
				case 93:
					result = new StringBuilder().append("9 месяцев при реорганизации (ликвидации) организации ").append(peryear).append("г.").toString();
					break;
				case 94:
					result = new StringBuilder().append("год при реорганизации (ликвидации) организации (промежуточная отчетность) ").append(peryear).append("г.").toString();
					break;
				case 95:
					result = new StringBuilder().append("Последний налоговый период при переходе на иной режим налогобложения ").append(peryear).append("г.").toString();
					break;
				case 96:
					result = new StringBuilder().append("Последний налоговый период при прекращении предпринимательской деятельности ").append(peryear).append("г.").toString();
					break;
				case 99:
					result = new StringBuilder().append("Иной период ").append(peryear).append("г.").toString();
					break;
				}
				break;
			default:
				result = new StringBuilder().append("Неизвестный период (код ").append(percode).append(") ").append(peryear).append("г.").toString();
				break;
			}
			return result;
		}

		/// <summary>
		/// Initialises codes before any static member is used, so getPeriod12 always has its lookup
		/// string.
		/// </summary>
		static MNSPeriodHelper()
		{
			codes = "1234567890AB";
		}
	}
}
