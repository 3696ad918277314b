// Part of the System.Data.SqlServerCe stand-in (SQL Server Compact is not served): SQL Server
// functions the program's queries call, as SQLite functions. Dates are Julian day numbers, as the
// stand-in stores them, so "getDate()-7" means seven days ago.
using System;
using System.Globalization;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	internal static class SqlCeFunctions
	{
		private static bool registered;
		private const double JulianOffset = 2415018.5;

		internal static void EnsureRegistered()
		{
			if (registered) return;
			lock (typeof(SqlCeFunctions))
			{
				if (registered) return;
				SqliteFunction.RegisterFunction(typeof(GetDate));
				SqliteFunction.RegisterFunction(typeof(IsNull));
				SqliteFunction.RegisterFunction(typeof(Len));
				SqliteFunction.RegisterFunction(typeof(ConvertDateTime));
				SqliteFunction.RegisterFunction(typeof(DatePart));
				registered = true;
			}
		}

		internal static double ToJulian(DateTime d) { return d.ToOADate() + JulianOffset; }

		internal static DateTime? ToDate(object v)
		{
			if (v == null || v is DBNull) return null;
			if (v is DateTime) return (DateTime)v;
			if (v is double || v is long || v is int) return DateTime.FromOADate(Convert.ToDouble(v) - JulianOffset);
			DateTime d;
			string s = Convert.ToString(v, CultureInfo.InvariantCulture).Replace('/', '-').Replace('.', '-');
			if (DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d)) return d;
			return null;
		}

		[SqliteFunction(Name = "GETDATE", Arguments = 0, FuncType = FunctionType.Scalar)]
		private class GetDate : SqliteFunction
		{
			/// <summary>
			/// Returns a Julian day number as a double, not a DateTime as SQL Server's GETDATE
			/// does.
			/// </summary>
			public override object Invoke(object[] args) { return ToJulian(DateTime.Now); }
		}

		[SqliteFunction(Name = "ISNULL", Arguments = 2, FuncType = FunctionType.Scalar)]
		private class IsNull : SqliteFunction
		{
			public override object Invoke(object[] args) { return args[0] == null || args[0] is DBNull ? args[1] : args[0]; }
		}

		[SqliteFunction(Name = "LEN", Arguments = 1, FuncType = FunctionType.Scalar)]
		private class Len : SqliteFunction
		{
			public override object Invoke(object[] args)
			{
				if (args[0] == null || args[0] is DBNull) return DBNull.Value;
				return Convert.ToString(args[0], CultureInfo.InvariantCulture).TrimEnd(' ').Length;
			}
		}

		[SqliteFunction(Name = "CONVERT_DATETIME", Arguments = -1, FuncType = FunctionType.Scalar)]
		private class ConvertDateTime : SqliteFunction
		{
			/// <summary>
			/// Only the value is read. A style code given as the third argument of CONVERT is
			/// ignored, whereas SQL Server parses the text by that style.
			/// </summary>
			public override object Invoke(object[] args)
			{
				DateTime? d = ToDate(args[0]);
				return d.HasValue ? (object)ToJulian(d.Value) : DBNull.Value;
			}
		}

		[SqliteFunction(Name = "DATEPART", Arguments = 2, FuncType = FunctionType.Scalar)]
		private class DatePart : SqliteFunction
		{
			public override object Invoke(object[] args)
			{
				DateTime? dv = ToDate(args[1]);
				if (!dv.HasValue) return DBNull.Value;
				DateTime d = dv.Value;
				switch (Convert.ToString(args[0]).ToLowerInvariant())
				{
					case "year": case "yy": case "yyyy": return d.Year;
					case "quarter": case "qq": case "q": return (d.Month - 1) / 3 + 1;
					case "month": case "mm": case "m": return d.Month;
					case "dayofyear": case "dy": case "y": return d.DayOfYear;
					case "day": case "dd": case "d": return d.Day;
					case "weekday": case "dw": return (int)d.DayOfWeek + 1;
					case "week": case "wk": case "ww": return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(d, CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
					case "hour": case "hh": return d.Hour;
					case "minute": case "mi": case "n": return d.Minute;
					case "second": case "ss": case "s": return d.Second;
					// Parts that SQL Server accepts but this switch does not list, such as
					// millisecond, end here in an ArgumentException.
					default: throw new ArgumentException("DATEPART: unknown part " + args[0]);
				}
			}
		}
	}
}
