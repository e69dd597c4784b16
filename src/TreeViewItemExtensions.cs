using System;
using System.Windows.Controls;

namespace IxvoRo {
    public static class TreeViewItemExtensions {
        /// <summary>
        /// Number of TreeViewItem ancestors: 0 for a top-level item, 1 for its children, and so on.
        /// </summary>
        public static int GetDepth(this TreeViewItem item) {
            int nDepth = 0;
            ItemsControl parent = ItemsControl.ItemsControlFromItemContainer(item);
            while (parent is TreeViewItem) {
                nDepth++;
                parent = ItemsControl.ItemsControlFromItemContainer(parent);
            }
            return nDepth;
        }
    }
}
