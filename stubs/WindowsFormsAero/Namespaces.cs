// Stand-in for the WindowsFormsAero.Dialog and WindowsFormsAero.TaskDialog namespaces (Windows task
// dialogs). The program imports them but calls nothing in them; these types only make them exist.
namespace WindowsFormsAero.Dialog
{
	internal static class NamespaceMarker
	{
	}
}

namespace WindowsFormsAero.TaskDialog
{
	internal static class NamespaceMarker
	{
	}
}
