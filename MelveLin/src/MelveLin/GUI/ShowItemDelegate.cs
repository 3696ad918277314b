using System.Windows.Forms;

namespace MelveLin.GUI
{
    /// <summary>
    /// Делегат показа элемента списка
    /// </summary>
    /// <param name="item">элемент списка</param>
    public delegate void ShowItemDelegate(ListViewItem item);
}
