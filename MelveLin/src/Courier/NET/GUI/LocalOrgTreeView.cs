/*
 * Keeps a tree of organizations together with the list it was built from. fillTree replaces both,
 * and each node's Tag holds its abonent.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Courier.NET.DB;

namespace Courier.NET.GUI
{
    /// <summary>
    /// Список организаций, от имени которых работает пользователь (для смены учетной записи).
    /// </summary>
    public class LocalOrgTreeView
    {
        public TreeView Tree { get; set; }

        public List<CourierAbonent> Organizations = new List<CourierAbonent>();

        public LocalOrgTreeView()
        {
            Tree = new TreeView();
        }

        public void fillTree(IEnumerable<CourierAbonent> abonents)
        {
            // A null source gives an empty list, and the copy keeps Organizations stable even if
            // the caller's collection changes later.
            Organizations = new List<CourierAbonent>(abonents ?? new CourierAbonent[0]);
            Tree.BeginUpdate();
            Tree.Nodes.Clear();
            foreach (CourierAbonent abn in Organizations)
            {
                // Node text is the code, a space and the name, for example "123 Org".
                TreeNode node = Tree.Nodes.Add(abn.code + " " + abn.Name);
                node.Tag = abn;
            }
            Tree.EndUpdate();
        }
    }
}
