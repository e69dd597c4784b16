using System;
using System.Windows;

namespace IxvoRo
{
    /// <summary>
    /// A panel that can tell where it places the item at a given index.
    /// </summary>
    public interface IChildInfo
    {
        Rect GetChildRect(int itemIndex);
    }
}
