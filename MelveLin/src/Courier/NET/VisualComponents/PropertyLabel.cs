using System.Windows.Forms;

namespace Courier.NET.VisualComponents
{
	/// <summary>
	/// Надпись к свойству абонента или документа (PropertyName — имя свойства)
	/// </summary>
	public class PropertyLabel : Label
	{
		public string PropertyName { get; set; }
	}
}
