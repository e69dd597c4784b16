/*
 * Lays out items in a virtualizing, vertically scrolling grid of fixed cells, each ItemWidth by
 * ItemHeight and spaced by an integer margin, reusing the tile panel's realization and scrolling.
 * GetVisibleRange rebuilds the shared colLineHeight with one uniform line height per row and picks
 * the item range. MeasureOverride then generates and measures just those containers, and
 * CleanUpItems drops the rest. ArrangeChild, GetChildRect and ShowChild read row tops from
 * colLineHeight, so they rely on a measure pass having sized it for the current item count.
 * GetInsertIndex maps a point to an insertion slot.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Diagnostics;

namespace IxvoRo
{
    class VirtualizingHorWrapPanel : VirtualizingTilePanel
    {
        /// <summary>
        /// Defaults to positive infinity, which makes every line height, and so the extent,
        /// infinite until a finite height is set.
        /// </summary>
        public static readonly DependencyProperty ItemHeightProperty =
            DependencyProperty.Register("ItemHeight", typeof(double), typeof(VirtualizingHorWrapPanel), new FrameworkPropertyMetadata(Double.PositiveInfinity));
        public double ItemHeight
        {
            get { return (double)GetValue(ItemHeightProperty); }
            set { SetValue(ItemHeightProperty, value); }
        }
        /// <summary>
        /// Gap before the first column, between columns and rows, and above the first row; defaults
        /// to 5.
        /// </summary>
        public static readonly DependencyProperty VirtualizingHorWrapPanel_MarginProperty =
            DependencyProperty.Register("VirtualizingHorWrapPanel_Margin", typeof(int), typeof(VirtualizingHorWrapPanel), new FrameworkPropertyMetadata(5));
        public int VirtualizingHorWrapPanel_Margin
        {
            get { return (int)GetValue(VirtualizingHorWrapPanel_MarginProperty); }
            set { SetValue(VirtualizingHorWrapPanel_MarginProperty, value); }
        }
        /// <summary>
        /// Counts how many ItemWidth + margin steps fit after the leading margin, never fewer than
        /// one: width 530, ItemWidth 100 and margin 5 give floor(525 / 105) = 5 columns.
        /// </summary>
        protected override int CalculateChildrenPerRow(Size availableSize)
        {
            int childrenPerRow;
            if (availableSize.Width == double.PositiveInfinity)
            {
                childrenPerRow = this.Children.Count;
            }
            else
            {
                childrenPerRow = Math.Max(1, (int)Math.Floor((availableSize.Width - VirtualizingHorWrapPanel_Margin) / (ItemWidth + VirtualizingHorWrapPanel_Margin)));
            }
            if (childrenPerRow <= 0)
                childrenPerRow = 1;
            return childrenPerRow;
        }
        /// <summary>
        /// Determine the range of items to be displayed based
        /// on the current layout state
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            // Called before GetVisibleRange so that it reads the current extent and viewport, and
            // called again after measuring so the scroll owner sees the rebuilt rows.
            UpdateScrollInfo(availableSize);

            int firstVisibleItemIndex, lastVisibleItemIndex;
            GetVisibleRange(out firstVisibleItemIndex, out lastVisibleItemIndex);
            UIElementCollection children = this.InternalChildren;
            IItemContainerGenerator generator = this.ItemContainerGenerator;

            GeneratorPosition childGeneratorPos = generator.GeneratorPositionFromIndex(firstVisibleItemIndex);
            // A nonzero Offset means the first visible item has no container yet and belongs after
            // the realized child at Index.
            int visualIndex = (childGeneratorPos.Offset == 0)
                ? childGeneratorPos.Index
                : childGeneratorPos.Index + 1;

            using (generator.StartAt(childGeneratorPos, GeneratorDirection.Forward, true))
            {
                for (int itemIndex = firstVisibleItemIndex; itemIndex <= lastVisibleItemIndex; ++itemIndex, ++visualIndex)
                {
                    bool newlyRealized;
                    UIElement child = generator.GenerateNext(out newlyRealized) as UIElement;

                    if (newlyRealized)
                    {
                        if (visualIndex >= children.Count)
                        {
                            AddInternalChild(child);
                        }
                        else
                        {
                            InsertInternalChild(visualIndex, child);
                        }

                        generator.PrepareItemContainer(child);
                    }

                    // Cells are measured at the fixed cell size and no sizes are recorded, because
                    // line heights come only from ItemHeight.
                    child.Measure(new Size(ItemWidth, ItemHeight));
                }
            }
            UpdateScrollInfo(availableSize);

            CleanUpItems(firstVisibleItemIndex, lastVisibleItemIndex);
            return availableSize;
        }

        /// <summary>
        /// Refills colLineHeight with ItemHeight + margin per row, then walks the row bottoms
        /// starting from the top margin. The first bottom that reaches _offset.Y gives the first
        /// item, and the first bottom that reaches the viewport bottom, plus one more row, bounds
        /// the last item. With line height 100, margin 5, five columns, offset 250 and viewport
        /// 300, bottoms 105, 205, 305 give first item 10, and the bottom 605 of row 5 limits the
        /// last item to 34.
        /// </summary>
        protected override void GetVisibleRange(out int firstVisibleItemIndex, out int lastVisibleItemIndex)
        {
            int childrenPerRow = CalculateChildrenPerRow(_extent);
            double lineHeightCalc = VirtualizingHorWrapPanel_Margin;
            bool havefirst = false;
            firstVisibleItemIndex = 0;
            ItemsControl owner = ItemsControl.GetItemsOwner(this);
            int itemCount = owner.HasItems ? owner.Items.Count : 0;

            lastVisibleItemIndex = itemCount - 1;

            int lineCount = (int)Math.Ceiling((double)itemCount / (double)childrenPerRow);
            colLineHeight.Clear();
            for (int i = 0; i < lineCount; i++)
            {
                colLineHeight.Add(ItemHeight + VirtualizingHorWrapPanel_Margin);
            }

            for (int i = 0; i < colLineHeight.Count; ++i)
            {
                lineHeightCalc += colLineHeight[i];
                if (havefirst == false && lineHeightCalc >= _offset.Y)
                {
                    havefirst = true;
                    firstVisibleItemIndex = i * childrenPerRow;
                }
                if (lineHeightCalc >= _offset.Y + _viewport.Height)
                {
                    if (lastVisibleItemIndex > (i + 2) * childrenPerRow - 1)
                    {
                        lastVisibleItemIndex = (i + 2) * childrenPerRow - 1;
                    }
                    break;
                }
            }
            // colLineHeight already holds lineCount rows at this point, so the loop stops at its
            // first check; if no row reached the offset, the first item becomes one past the last
            // row's items.
            if (lineHeightCalc < _offset.Y || lineHeightCalc < _offset.Y + _viewport.Height)
            {
                while (true)
                {
                    if (colLineHeight.Count >= lineCount)
                    {
                        if(havefirst == false)
                        {
                            firstVisibleItemIndex = colLineHeight.Count * childrenPerRow;
                        }
                        break;
                    }
                    lineHeightCalc += ItemHeight + VirtualizingHorWrapPanel_Margin;
                    if (havefirst == false && lineHeightCalc >= _offset.Y)
                    {
                        firstVisibleItemIndex = colLineHeight.Count * childrenPerRow;
                    }
                    if (lineHeightCalc >= _offset.Y + _viewport.Height)
                    {
                        if (lastVisibleItemIndex > colLineHeight.Count * childrenPerRow - 1)
                        {
                            lastVisibleItemIndex = colLineHeight.Count * childrenPerRow - 1;
                        }
                        break;
                    }
                }

            }
       }

        /// <summary>
        /// x is the column times (ItemWidth + margin), with no leading margin, so column 2 at
        /// ItemWidth 100 and margin 5 starts at 210.
        /// </summary>
        protected override Rect GetChildRect(int itemIndex, Size finalSize)
        {
            int childrenPerRow = CalculateChildrenPerRow(finalSize);

            int line = (itemIndex) / childrenPerRow;
            int row = (itemIndex) % childrenPerRow;
            double lineTop = VirtualizingHorWrapPanel_Margin;
            for (int i = 0; i < line; ++i)
            {
                lineTop += colLineHeight[i];
            }
            double rowMargin = VirtualizingHorWrapPanel_Margin;
            return new Rect(row * ItemWidth + rowMargin * row, lineTop
                , ItemWidth, ItemHeight);
        }

        public bool ShowChild(int itemIndex)
        {
            return ShowChild(itemIndex, new Size(this.ActualWidth, this.ActualHeight));
        }
        /// <summary>
        /// 스크롤을 조절하여 itemIndex 번째의 Child를 보여준다.
        /// 반환값
        ///   true: 반응함
        ///   false: 반응 안함
        /// </summary>
        /// <param name="itemIndex">itemIndex 번째의 Child</param>
        /// <returns>반응 여부</returns>
        protected bool ShowChild(int itemIndex, Size finalSize)
        {
            // Scrolls only when the row top (top margin plus the earlier rows) is more than
            // ItemHeight above the offset or lies below the rendered bottom, and then puts that
            // row at the top of the view. Any exception, such as a row index past the end of
            // colLineHeight, is traced and yields false.
            try
            {
                int childrenPerRow = CalculateChildrenPerRow(finalSize);

                int line = (itemIndex) / childrenPerRow;
                double lineTop = VirtualizingHorWrapPanel_Margin;
                for (int i = 0; i < line; ++i)
                {
                    lineTop += colLineHeight[i];
                }

                if (_offset.Y - ItemHeight > lineTop || this.ActualHeight + _offset.Y < lineTop)
                {
                    SetVerticalOffset(lineTop);
                    return true;
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e.Message);
            }
            return false;
        }

        /// <summary>
        /// Maps a point to an insertion slot and moves pt to the marker position for that slot.
        /// Adding half an ItemWidth selects the next column when the point is in a cell's right
        /// half: with ItemWidth 100 and margin 5, x 140 gives column 1 and x 160 gives column 2.
        /// </summary>
        public int GetInsertIndex(ref Point pt, int ItemCount)
        {
            Size size = new Size(this.ActualWidth, this.ActualHeight);
            int childrenPerRow = CalculateChildrenPerRow(size);
            int ptLine = (int)(pt.Y / (ItemHeight + VirtualizingHorWrapPanel_Margin));
            int ptRow = (int)((pt.X + (ItemWidth/2)) / (ItemWidth + VirtualizingHorWrapPanel_Margin));
            int index = ptLine * childrenPerRow + ptRow;

            // Negative slots clamp to item 0, with the marker at that item's left edge, one margin
            // below its top.
            if (index < 0)
            {
                index = 0;
                Rect rtChild = GetChildRect(0);
                pt = new Point(rtChild.Left, rtChild.Top + VirtualizingHorWrapPanel_Margin);
            }
            else if (index > ItemCount)
            {
                // Only indexes above ItemCount clamp here; an index equal to ItemCount falls to
                // the last branch as an append slot.
                index = ItemCount;
                Rect rtChild = GetChildRect(ItemCount - 1);
                pt = new Point(rtChild.Right + VirtualizingHorWrapPanel_Margin, rtChild.Top);
            }
            else
            {
                pt = new Point(ptRow * (ItemWidth + VirtualizingHorWrapPanel_Margin), ptLine * (ItemHeight + VirtualizingHorWrapPanel_Margin) + VirtualizingHorWrapPanel_Margin);
            }

            return index;
        }

        /// <summary>
        /// Arrange the children
        /// </summary>
        protected override void ArrangeChild(int itemIndex, UIElement child, Size finalSize)
        {
            // Adds one margin per column up to and including the child's own, so with ItemWidth
            // 100 and margin 5 column 0 starts at 5 and column 1 at 110. The size is the fixed
            // cell, not the child's desired size.
            int childrenPerRow = CalculateChildrenPerRow(finalSize);

            int line = (itemIndex) / childrenPerRow;
            int row = (itemIndex) % childrenPerRow;
            double sum = VirtualizingHorWrapPanel_Margin;
            for (int i = 0; i < line; ++i)
            {
                sum += colLineHeight[i];
            }
            double rowMargin = VirtualizingHorWrapPanel_Margin;
            child.Arrange(new Rect(row * ItemWidth + rowMargin * (row + 1), sum
                , ItemWidth, ItemHeight));

        }
    }
}
