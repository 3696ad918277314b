// Stand-in for WindowsFormsAero.OsSupport. There is no desktop composition (Aero glass) on this
// system, so Aero is off in the application unless the program turns it on itself.
namespace WindowsFormsAero
{
	public static class OsSupport
	{
		public static bool IsAeroEnabledInApplication { get; set; }
	}
}
