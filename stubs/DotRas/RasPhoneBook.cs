// Stand-in for DotRas.RasPhoneBook (Windows RAS phone books). There is no RAS on this system, so an
// opened phone book holds no entries; RASUtils then lists none and a named dial-up entry is not found.
using System;
using System.Collections.ObjectModel;
using System.IO;

namespace DotRas
{
	public enum RasPhoneBookType
	{
		User,
		AllUsers
	}

	public class RasPhoneBook
	{
		private readonly Collection<RasEntry> entries = new Collection<RasEntry>();

		public Collection<RasEntry> Entries
		{
			get { return entries; }
		}

		/// <summary>The file a phone book of the given kind would live in (shown to the user).</summary>
		public static string GetPhoneBookPath(RasPhoneBookType phoneBookType)
		{
			Environment.SpecialFolder folder = phoneBookType == RasPhoneBookType.AllUsers
				? Environment.SpecialFolder.CommonApplicationData
				: Environment.SpecialFolder.ApplicationData;
			return Path.Combine(Environment.GetFolderPath(folder), "rasphone.pbk");
		}

		public void Open(string phoneBookPath)
		{
			entries.Clear();
		}
	}

	public class RasEntry
	{
		public string Name { get; set; }
		public string AreaCode { get; set; }
		public string PhoneNumber { get; set; }
		public RasDevice Device { get; set; }
	}

	public class RasDevice
	{
		public string DeviceType { get; set; }
		public string Name { get; set; }
	}
}
