/*
 * Orders ListView rows for a sortable list in up to three steps. First, it can pin the row at
 * index 0 to the top. Next, rows whose Tag objects implement IGenericArmDocument are grouped by
 * PriorityGroup, higher group first. Last, the cell at SortColumnIndex is compared, using the
 * sub-item Tag through IComparable when both Tags are set and the cell text otherwise, and the
 * result is negated for descending order. The isIGenericDocList field carries state between calls,
 * and any exception makes the pair compare as equal.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections;
using MelveLin.engine;
using MelveLin.GUI;

namespace Courier.NET.GUI {
    public class DefaultListItemComparer : IComparer {
        /// <summary>
        /// Starts true and is only ever set to false. That happens the first time a pair with two
        /// non-null Tags has either Tag not implementing IGenericArmDocument, and from then on
        /// priority grouping is skipped for this comparer instance.
        /// </summary>
        protected bool isIGenericDocList = true;

        /// <summary>
        /// Zero-based index into each item's SubItems.
        /// </summary>
        public int SortColumnIndex { get; set; }
        public bool SortAscending { get; set; }
        public bool KeepFirstLine { get; set; }

        public int Compare(object item1, object item2) {
            int diff = 0;
            try {
                ListViewItem li1 = (ListViewItem)item1;
                ListViewItem li2 = (ListViewItem)item2;
                // Index is the row's position in the ListView, so with this flag on, the row at
                // position 0 comes before any other, whatever the column or direction.
                if (KeepFirstLine) {
                    if (li1.Index == 0) {
                        return -1;
                    }
                    if (li2.Index == 0) {
                        return 1;
                    }
                }


                // если оба являются объектами, реализующими IGenericArmDocument, значит - при наличии определенных настроек -
                // мы сортируем включенные, исключенные и главные документы таким образом, чтобы включенные были наверху, а исключенные - внизу
                // о таком поведении верхней/нижней групп см. описание параметра PriorityGroup интерфейса IGenericArmDocument 
                if (li1.Tag != null && li2.Tag != null && isIGenericDocList) {
                    IGenericArmDocument doc1 = li1.Tag as IGenericArmDocument;
                    IGenericArmDocument doc2 = li2.Tag as IGenericArmDocument;
                    if (doc1 != null && doc2 != null) {
                        // The returns are reversed relative to PriorityGroup: group 2 against
                        // group 1 gives -1, so higher groups sort first, and SortAscending never
                        // flips this.
                        if (doc1.PriorityGroup < doc2.PriorityGroup) {
                            return 1;
                        } else if (doc1.PriorityGroup > doc2.PriorityGroup) {
                            return -1;
                        }
                    } else {
                        isIGenericDocList = false;
                    }
                }

                // A row lacking the sort column compares as equal to any other row.
                if (li1.SubItems.Count <= SortColumnIndex || li2.SubItems.Count <= SortColumnIndex) {
                    return 0;
                }
                // приоритет отдаем Tag
                if (li1.SubItems[SortColumnIndex].Tag != null && li2.SubItems[SortColumnIndex].Tag != null) {
                    object cpr1 = li1.SubItems[SortColumnIndex].Tag;
                    object cpr2 = li2.SubItems[SortColumnIndex].Tag;
                    diff = ((IComparable)cpr1).CompareTo(cpr2);
               } else {
                    string c1 = li1.SubItems[SortColumnIndex].Text;
                    string c2 = li2.SubItems[SortColumnIndex].Text;
                    diff = c1.CompareTo(c2);
                }
                // Only the column result is negated (e.g. 1 becomes -1); the first-line pin and
                // the priority grouping return earlier and keep their direction.
                if (!SortAscending) {
                    diff = -diff;
                }
                return diff;
            } catch (Exception) {
            }
            // Reached when an exception was caught, for example a non-ListViewItem argument or a
            // Tag that does not implement IComparable.
            return 0;
        }
    }
}
