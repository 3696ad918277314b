// Stand-in for the TcKs.MSOffice.Common.API namespace: the program imports it but uses nothing in
// it; this type only makes it exist.
namespace TcKs.MSOffice.Common.API
{
	internal static class NamespaceMarker
	{
	}
}
