// Stand-in for IKVM's java.util (IKVM.OpenJDK.Core is not served by any registry):
// Date, Calendar/GregorianCalendar, Collection/List/Iterator and ArrayList over System types.
using System;
using System.Collections.Generic;

namespace java.util
{
	public class Date
	{
		internal DateTime value;

		public Date() { value = DateTime.Now; }

		public Date(DateTime value) { this.value = value; }

		/// <summary>Milliseconds since 1970-01-01 (local time, as the code compares dates only).</summary>
		public long getTime() { return (long)(value - new DateTime(1970, 1, 1)).TotalMilliseconds; }

		public bool before(Date other) { return value < other.value; }

		public bool after(Date other) { return value > other.value; }

		public DateTime ToDateTime() { return value; }

		/// <summary>
		/// Java's Date.toString puts the time zone between the time and the year, but this stub
		/// leaves the zone out.
		/// </summary>
		public override string ToString() { return value.ToString("ddd MMM dd HH:mm:ss yyyy", System.Globalization.CultureInfo.InvariantCulture); }
	}

	public abstract class Calendar
	{
		public const int YEAR = 1;
		public const int MONTH = 2;
		public const int DAY_OF_MONTH = 5;
		public const int DATE = 5;

		protected DateTime value;

		public void add(int field, int amount)
		{
			switch (field)
			{
				case YEAR: value = value.AddYears(amount); break;
				case MONTH: value = value.AddMonths(amount); break;
				case DAY_OF_MONTH: value = value.AddDays(amount); break;
				// Java's Calendar.add also takes fields such as HOUR_OF_DAY or DAY_OF_YEAR, but
				// this stub throws ArgumentException for every field except YEAR, MONTH and
				// DAY_OF_MONTH, and get below does the same.
				default: throw new ArgumentException("Unsupported calendar field " + field);
			}
		}

		public int get(int field)
		{
			switch (field)
			{
				case YEAR: return value.Year;
				case MONTH: return value.Month - 1;
				case DAY_OF_MONTH: return value.Day;
				default: throw new ArgumentException("Unsupported calendar field " + field);
			}
		}

		public bool before(object when) { return when is Calendar && value < ((Calendar)when).value; }

		public bool after(object when) { return when is Calendar && value > ((Calendar)when).value; }

		public Date getTime() { return new Date(value); }
	}

	public class GregorianCalendar : Calendar
	{
		public GregorianCalendar() { value = DateTime.Now; }

		/// <summary>Months are zero-based as in Java; out-of-range days and months roll over.</summary>
		public GregorianCalendar(int year, int month, int dayOfMonth)
		{
			value = new DateTime(year, 1, 1).AddMonths(month).AddDays(dayOfMonth - 1);
		}
	}

	public interface Iterator
	{
		bool hasNext();
		object next();
	}

	public interface Collection
	{
		int size();
		Iterator iterator();
	}

	public interface List : Collection
	{
		object get(int index);
	}

	public class ArrayList : List
	{
		private readonly List<object> items = new List<object>();

		public ArrayList() { }

		public ArrayList(IEnumerable<object> source) { items.AddRange(source); }

		public bool add(object o) { items.Add(o); return true; }

		/// <summary>
		/// An index out of range throws ArgumentOutOfRangeException here, where Java's ArrayList
		/// throws IndexOutOfBoundsException.
		/// </summary>
		public object get(int index) { return items[index]; }

		public int size() { return items.Count; }

		public Iterator iterator() { return new ListIterator(items); }

		private class ListIterator : Iterator
		{
			private readonly List<object> items;
			private int pos;

			public ListIterator(List<object> items) { this.items = items; }

			public bool hasNext() { return pos < items.Count; }

			/// <summary>
			/// Calling next past the end throws ArgumentOutOfRangeException here, where a Java
			/// iterator throws NoSuchElementException.
			/// </summary>
			public object next() { return items[pos++]; }
		}
	}
}
