/*
 * Implements a virtualizing tile panel that scrolls vertically by moving a render transform and
 * realizes containers only for rows near the viewport. Measure refreshes extent and viewport, and
 * GetVisibleRange turns the offset into an item range using the per-row height cache
 * colLineHeight. The measure loop then generates and measures those containers, writes measured
 * row heights back, and CleanUpItems removes containers outside the range. Arrange places realized
 * children at absolute coordinates. SetVerticalOffset clamps the offset, shifts the transform and
 * requests a new measure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.ObjectModel;

namespace IxvoRo
{
    /// <summary>
    /// Columns are placed left to right at ItemWidth with the leftover width spread between them,
    /// and each row is as tall as its tallest measured item.
    /// </summary>
    class VirtualizingTilePanel : VirtualizingPanel, IScrollInfo, IChildInfo
    {
        /// <summary>
        /// Sets the column width, the width constraint for measuring, and the estimated height of
        /// unmeasured rows and items. The default of positive infinity yields a single column until
        /// a finite width is set.
        /// </summary>
        public static readonly DependencyProperty ItemWidthProperty =
           DependencyProperty.Register("ItemWidth", typeof(double), typeof(VirtualizingTilePanel), new FrameworkPropertyMetadata(Double.PositiveInfinity));
        public double ItemWidth
        {
            get { return (double)GetValue(ItemWidthProperty); }
            set { SetValue(ItemWidthProperty, value); }
        }

        /// <summary>
        /// Installs the TranslateTransform that SetVerticalOffset moves, and resets scrolling once
        /// the panel is loaded.
        /// </summary>
        public VirtualizingTilePanel()
        {
            this.RenderTransform = _trans;
            this.Loaded += new RoutedEventHandler(OnLoaded);
        }

        #region Measure and Arrange

        /// <summary>
        /// Refreshes extent and viewport first because GetVisibleRange reads them. GetVisibleRange
        /// also resizes colChildSize and colLineHeight to the item count, and the indexed writes
        /// below depend on that.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            UpdateScrollInfo(availableSize);
            // Takes the column count from the available width here, while GetVisibleRange takes it
            // from the width stored in _extent.
            int childrenPerRow = CalculateChildrenPerRow(availableSize);


            int firstVisibleItemIndex, lastVisibleItemIndex;
            GetVisibleRange(out firstVisibleItemIndex, out lastVisibleItemIndex);

            UIElementCollection children = this.InternalChildren;
            IItemContainerGenerator generator = this.ItemContainerGenerator;

            GeneratorPosition childGeneratorPos = generator.GeneratorPositionFromIndex(firstVisibleItemIndex);
            // A nonzero Offset means the first visible item has no container and belongs after the
            // realized child at Index, so its visual slot is one further.
            int visualIndex = (childGeneratorPos.Offset == 0)
                ? childGeneratorPos.Index
                : childGeneratorPos.Index + 1;

            // Generation starts at the first visible item even if it is already realized, and each
            // GenerateNext call advances one item.
            using (generator.StartAt(childGeneratorPos, GeneratorDirection.Forward, true))
            {
                // Running maximum height of the row being walked. The first visible index is
                // always a row start, so each row begins from zero.
                double colHeight = 0;
                for (int itemIndex = firstVisibleItemIndex; itemIndex <= lastVisibleItemIndex; ++itemIndex, ++visualIndex)
                {
                    try
                    {

                        bool newlyRealized;
                        UIElement child = generator.GenerateNext(out newlyRealized) as UIElement;

                        // Only new containers are inserted at their visual slot and prepared;
                        // existing ones already sit there.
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

                        // Width is capped at ItemWidth but height is unbounded, so each item
                        // reports its natural height, which is kept per item for GetChildRect.
                        child.Measure(new Size(ItemWidth, Double.PositiveInfinity));
                        colChildSize[itemIndex] = new Size(child.DesiredSize.Width, child.DesiredSize.Height);
                        // track the tallest item in the row
                        if (colHeight < child.DesiredSize.Height)
                        {
                            colHeight = child.DesiredSize.Height;
                        }

                        // test to see if we are at the end of a row

                        if (itemIndex % childrenPerRow == childrenPerRow - 1)
                        {
                            // The row is complete, so its height becomes the tallest item: with
                            // three columns and heights 80, 120 and 90, row 0 is stored as 120.
                            colLineHeight[itemIndex / childrenPerRow] = colHeight;
                            colHeight = 0;
                        }
                        else if (itemIndex == lastVisibleItemIndex)
                        {
                            // A partial last visible row still records the height of its tallest
                            // item.
                            colLineHeight[itemIndex / childrenPerRow] = colHeight;
                            colHeight = 0;
                        }
                    }
                    catch(Exception e)
                    {
                        // A failure on one item is only traced; the loop carries on with the next
                        // item and visual slot.
                        System.Diagnostics.Trace.WriteLine(e.Message);
                    }
                }
            }

            // The second refresh publishes an extent built from the heights just measured.
            UpdateScrollInfo(availableSize);

            // Runs after realization, so only containers outside the final range are removed.
            CleanUpItems(firstVisibleItemIndex, lastVisibleItemIndex);

            return availableSize;
        }

        /// <summary>
        /// Children are arranged at absolute panel coordinates, because scrolling comes from the
        /// render transform and not from subtracting the offset here.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            IItemContainerGenerator generator = this.ItemContainerGenerator;

            UpdateScrollInfo(finalSize);

            for (int i = 0; i < this.Children.Count; i++)
            {
                UIElement child = this.Children[i];

                // Map the child offset to an item offset
                int itemIndex = generator.IndexFromGeneratorPosition(new GeneratorPosition(i, 0));

                ArrangeChild(itemIndex, child, finalSize);
            }

            return finalSize;
        }

        /// <summary>
        /// Walks children from last to first so that a removal does not shift the indexes still to
        /// be visited. For every item outside the inclusive range, it releases both the generator's
        /// container and the visual child.
        /// </summary>
        protected void CleanUpItems(int minDesiredGenerated, int maxDesiredGenerated)
        {
            UIElementCollection children = this.InternalChildren;
            IItemContainerGenerator generator = this.ItemContainerGenerator;

            for (int i = children.Count - 1; i >= 0; i--)
            {
                GeneratorPosition childGeneratorPos = new GeneratorPosition(i, 0);
                int itemIndex = generator.IndexFromGeneratorPosition(childGeneratorPos);
                if (itemIndex < minDesiredGenerated || itemIndex > maxDesiredGenerated)
                {
                    generator.Remove(childGeneratorPos, 1);
                    RemoveInternalChildRange(i, 1);
                }
            }
        }

        /// <summary>
        /// For removals, replacements and moves, drops the visual children at the reported
        /// generator position so that visual index i keeps matching GeneratorPosition(i, 0).
        /// Additions and resets are left to the next measure.
        /// </summary>
        protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
        {
            switch (args.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                    RemoveInternalChildRange(args.Position.Index, args.ItemUICount);
                    break;
            }
        }

        #endregion

        #region Key Handling

        /// <summary>
        /// Arrow keys and Page Up/Down are handled here and marked handled, and the page keys move
        /// one row, as Up and Down do. Every other key goes to the base class.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Down:
                    NavigateDown();
                    e.Handled = true;
                    break;
                case Key.Left:
                    NavigateLeft();
                    e.Handled = true;
                    break;
                case Key.Right:
                    NavigateRight();
                    e.Handled = true;
                    break;
                case Key.Up:
                    NavigateUp();
                    e.Handled = true;
                    break;
                case Key.Next:
                    NavigatePageDown();
                    e.Handled = true;
                    break;
                case Key.Prior:
                    NavigatePageUp();
                    e.Handled = true;
                    break;
                default:
                    base.OnKeyDown(e);
                    break;
            }
        }

        // shift the itemIndex to one row down (+= childrenPerRow)
        private int GetNextSectionClosestIndex(int itemIndex)
        {
            // The column count comes from the extent width. If the row below has no item in the
            // same column, the index is left unchanged: with four columns and eight items, 5 stays
            // 5, while 2 becomes 6.
            int childrenPerRow = CalculateChildrenPerRow(_extent);
            itemIndex += childrenPerRow;

            ItemsControl owner = ItemsControl.GetItemsOwner(this);
            int itemCount = owner.HasItems ? owner.Items.Count : 0;
            if (itemIndex >= itemCount)
            {
                itemIndex -= childrenPerRow;
            }
            return itemIndex;
        }

        // shift the itemIndex to one row up (-= childrenPerRow)
        private int GetLastSectionClosestIndex(int itemIndex)
        {
            // From the first row the index comes back unchanged, so 2 with four columns stays 2.
            int childrenPerRow = CalculateChildrenPerRow(_extent);
            itemIndex -= childrenPerRow;

            if (itemIndex < 0)
            {
                itemIndex += childrenPerRow;
            }
            return itemIndex;
        }

        /// <summary>
        /// Finds the focused item by climbing visual parents until the generator recognises a
        /// container, counting the levels climbed so that focus can be restored at the same depth
        /// inside the target container.
        /// </summary>
        private void NavigateDown()
        {
            ItemContainerGenerator icg = ItemContainerGenerator.GetItemContainerGeneratorForPanel(this);
            UIElement originalElement = Keyboard.FocusedElement as UIElement;
            int itemIndex = icg.IndexFromContainer(originalElement);
            int rootCount = 0;
            while (itemIndex == -1)
            {
                originalElement = (UIElement)VisualTreeHelper.GetParent(originalElement);
                itemIndex = icg.IndexFromContainer(originalElement);
                rootCount++;
            }
            DependencyObject nextElement = null;

            int nextIndex = this.GetNextSectionClosestIndex(itemIndex);
            int childrenPerRow = this.CalculateChildrenPerRow(_extent);
            // Sums rows 0 through the target row inclusive, which gives the bottom edge of the
            // target row.
            double line = 0;
            for (int i = 0; i <= nextIndex / childrenPerRow; i++)
            {
                line += colLineHeight[i];
            }

            // If that bottom lies below the viewport, scrolls just enough to align it with the
            // viewport bottom. UpdateLayout then runs measure at once, so the target's container
            // is realized before ContainerFromIndex asks for it.
            if (line >= this.VerticalOffset + _viewport.Height)
            {
                SetVerticalOffset(line - _viewport.Height);
                this.UpdateLayout();
            }

            nextElement = icg.ContainerFromIndex(nextIndex);
            if (nextElement != null)
            {
                // Descends through first visual children as many levels as were climbed, to focus
                // the matching element inside the new container.
                for (; rootCount != 0; rootCount--)
                {
                    nextElement = VisualTreeHelper.GetChild(nextElement, 0);
                }
                (nextElement as UIElement).Focus();
            }

        }

        /// <summary>
        /// Moves focus to the next item; the last item keeps focus. The target row's bottom is
        /// checked against the viewport as in NavigateDown.
        /// </summary>
        private void NavigateRight()
        {
            ItemContainerGenerator icg = ItemContainerGenerator.GetItemContainerGeneratorForPanel(this);
            UIElement originalElement = Keyboard.FocusedElement as UIElement;
            int itemIndex = icg.IndexFromContainer(originalElement);
            int rootCount = 0;
            while (itemIndex == -1)
            {
                originalElement = (UIElement)VisualTreeHelper.GetParent(originalElement);
                itemIndex = icg.IndexFromContainer(originalElement);
                rootCount++;
            }
            DependencyObject nextElement = null;

            ItemsControl owner = ItemsControl.GetItemsOwner(this);
            int itemCount = owner.HasItems ? owner.Items.Count : 0;
            if (itemIndex == itemCount - 1)
            {
                return;
            }

            int childrenPerRow = this.CalculateChildrenPerRow(_extent);
            double line = 0;
            // Bottom edge of the row holding itemIndex + 1, which is the next row when itemIndex
            // ends its row.
            for (int i = 0; i <= (itemIndex + 1) / childrenPerRow; i++)
            {
                line += colLineHeight[i];
            }

            if (line >= this.VerticalOffset + _viewport.Height)
            {
                SetVerticalOffset(line - _viewport.Height);
                this.UpdateLayout();
            }

            nextElement = icg.ContainerFromIndex(itemIndex + 1);
            if (nextElement != null)
            {
                for (; rootCount != 0; rootCount--)
                {
                    nextElement = VisualTreeHelper.GetChild(nextElement, 0);
                }
                (nextElement as UIElement).Focus();
            }
        }

        /// <summary>
        /// Moves focus to the previous item; the first item keeps focus. Here the target row's top
        /// edge is compared with the offset rather than its bottom with the viewport.
        /// </summary>
        private void NavigateLeft()
        {
            ItemContainerGenerator icg = ItemContainerGenerator.GetItemContainerGeneratorForPanel(this);
            UIElement originalElement = Keyboard.FocusedElement as UIElement;
            int itemIndex = icg.IndexFromContainer(originalElement);
            int rootCount = 0;
            while (itemIndex == -1)
            {
                originalElement = (UIElement)VisualTreeHelper.GetParent(originalElement);
                itemIndex = icg.IndexFromContainer(originalElement);
                rootCount++;
            }
            DependencyObject nextElement = null;

            if (itemIndex == 0)
            {
                return;
            }

            int childrenPerRow = this.CalculateChildrenPerRow(_extent);
            double line = 0;
            // Sums only the rows before the target's row, which gives its top edge.
            for (int i = 0; i < (itemIndex - 1) / childrenPerRow; i++)
            {
                line += colLineHeight[i];
            }

            // Scrolls up so that the target row starts at the top of the view, then updates layout
            // so its container exists.
            if(line < VerticalOffset)
            {
                SetVerticalOffset(line);
                this.UpdateLayout();
            }

            nextElement = icg.ContainerFromIndex(itemIndex - 1);
            if (nextElement != null)
            {
                for (; rootCount != 0; rootCount--)
                {
                    nextElement = VisualTreeHelper.GetChild(nextElement, 0);
                }
                (nextElement as UIElement).Focus();
            }
        }

        /// <summary>
        /// Moves focus one row up through GetLastSectionClosestIndex, scrolling first so that the
        /// target row's top is visible.
        /// </summary>
        private void NavigateUp()
        {
            ItemContainerGenerator icg = ItemContainerGenerator.GetItemContainerGeneratorForPanel(this);
            UIElement originalElement = Keyboard.FocusedElement as UIElement;
            int itemIndex = icg.IndexFromContainer(originalElement);
            int rootCount = 0;
            while (itemIndex == -1)
            {
                originalElement = (UIElement)VisualTreeHelper.GetParent(originalElement);
                itemIndex = icg.IndexFromContainer(originalElement);
                rootCount++;
            }
            DependencyObject nextElement = null;

            int lastIndex = this.GetLastSectionClosestIndex(itemIndex);
            int childrenPerRow = this.CalculateChildrenPerRow(_extent);
            double line = 0;
            for (int i = 0; i < lastIndex / childrenPerRow; i++)
            {
                line += colLineHeight[i];
            }

            if (line < this.VerticalOffset)
            {
                SetVerticalOffset(line);
                this.UpdateLayout();
            }

            nextElement = icg.ContainerFromIndex(lastIndex);
            if (nextElement != null)
            {
                for (; rootCount != 0; rootCount--)
                {
                    nextElement = VisualTreeHelper.GetChild(nextElement, 0);
                }
                (nextElement as UIElement).Focus();
            }
        }
        private void NavigatePageUp()
        {
            this.NavigateUp();
        }

        private void NavigatePageDown()
        {
            this.NavigateDown();
        }

        #endregion

        #region Private members
        /// <summary>
        /// Scroll viewer assigned through ScrollOwner and told through InvalidateScrollInfo
        /// whenever extent, viewport or offset change; it may be null.
        /// </summary>
        protected ScrollViewer _owner;
        protected bool _canHScroll;
        protected bool _canVScroll;
        /// <summary>
        /// Full scrollable size: the summed row heights, or a square-cell estimate before any row
        /// height exists. Its width also drives the column count used by navigation and
        /// GetVisibleRange.
        /// </summary>
        protected Size _extent = new Size(0, 0);
        /// <summary>
        /// Last size offered to measure or arrange, used as the visible area.
        /// </summary>
        protected Size _viewport = new Size(0, 0);
        /// <summary>
        /// Only Y takes part in scrolling; X is set to 0 and left there.
        /// </summary>
        protected Point _offset;
        /// <summary>
        /// One height per row of items, either measured or estimated as ItemWidth. GetVisibleRange
        /// keeps exactly one entry per row, and derived panels may rebuild it.
        /// </summary>
        protected ObservableCollection<double> colLineHeight = new ObservableCollection<double>();
        /// <summary>
        /// Entries default to ItemWidth by ItemWidth until their item is measured.
        /// </summary>
        ObservableCollection<Size> colChildSize = new ObservableCollection<Size>(); //Child별 실제 ChildSize
        /// <summary>
        /// Render transform moved to -offset to scroll all children at once.
        /// </summary>
        protected TranslateTransform _trans = new TranslateTransform();

        /// <summary>
        /// Before any row height exists, estimates square cells: ten items in four columns make
        /// three rows, so the height is 3 × ItemWidth and the width 4 × ItemWidth. After that, the
        /// width is the available width and the height is the sum of colLineHeight.
        /// </summary>
        private Size CalculateExtent(Size availableSize, int itemCount)
        {
            int childrenPerRow = CalculateChildrenPerRow(availableSize);

            if (colLineHeight.Count == 0)
            {
                return new Size(childrenPerRow * ItemWidth,
                    ItemWidth * Math.Ceiling((double)itemCount / childrenPerRow));
            }
            else
            {
                double totalHeight = 0;
                foreach (double height in colLineHeight)
                {
                    totalHeight += height;
                }
                return new Size(availableSize.Width, totalHeight);
            }
        }

        /// <summary>
        /// Sizes colChildSize to the item count, then walks the accumulated row bottoms. The first
        /// bottom reaching the offset gives the first item, and the first bottom reaching the
        /// viewport bottom bounds the last item one extra row later. With rows of 100, three
        /// columns, offset 150 and viewport 200, bottoms 100 and 200 pick first item 3, and bottom
        /// 400 of row 3 limits the last item to 14.
        /// </summary>
        protected virtual void GetVisibleRange(out int firstVisibleItemIndex, out int lastVisibleItemIndex)
        {
            int childrenPerRow = CalculateChildrenPerRow(_extent);
            double lineHeightCalc = 0;
            bool havefirst = false;
            firstVisibleItemIndex = 0;
            ItemsControl owner = ItemsControl.GetItemsOwner(this);
            int itemCount = owner.HasItems ? owner.Items.Count : 0;

            // Defaults to the last item, so if the rows end before the viewport bottom, everything
            // to the end is realized.
            lastVisibleItemIndex = itemCount - 1;

            int lineCount = (int)Math.Ceiling((double)itemCount / (double)childrenPerRow);

            // 변동된 데이터 카운트로 미리 캐싱된 아이템 개수보다 작을경우 캐싱 삭제
            if(colChildSize.Count > itemCount)
            {
                while (colChildSize.Count > itemCount)
                {
                    colChildSize.RemoveAt(itemCount);
                }
            }
            // 캐싱된 아이템 개수보다 크다면 추가
            if (colChildSize.Count < itemCount)
            {
                for (int i = colChildSize.Count; i < itemCount; i++)
                {
                    colChildSize.Add(new Size(ItemWidth, ItemWidth));
                }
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
            
            // With no rows cached yet, the first item stays 0 even when the offset is positive.
            if(colLineHeight.Count == 0)
            {
                havefirst = true;
            }

            // Rows ran out before covering the viewport, so rows estimated at ItemWidth are
            // appended until the viewport bottom is reached or every row exists. If the offset
            // still lies beyond all rows, the first item becomes one past the last row's items.
            if (lineHeightCalc < _offset.Y || lineHeightCalc < _offset.Y + _viewport.Height)
            {
                while (true)
                {
                    if (colLineHeight.Count >= lineCount)
                    {
                        if (havefirst == false)
                        {
                            firstVisibleItemIndex = colLineHeight.Count * childrenPerRow;
                        }
                        break;
                    }
                    colLineHeight.Add(ItemWidth);
                    lineHeightCalc += ItemWidth;
                    if (havefirst == false && lineHeightCalc >= _offset.Y)
                    {
                        havefirst = true;
                        firstVisibleItemIndex = (colLineHeight.Count - 1) * childrenPerRow;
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
            // Finally trims or pads colLineHeight to exactly one entry per row for the current
            // item count, which the indexed writes in MeasureOverride rely on.
            if (colLineHeight.Count > lineCount)
            {
                while (colLineHeight.Count > lineCount)
                {
                    colLineHeight.RemoveAt(lineCount);
                }
            }
            if (colLineHeight.Count < lineCount)
            {
                for (int i = colLineHeight.Count; i < lineCount; i++)
                {
                    colLineHeight.Add(ItemWidth);
                }
            }
        }

        /// <summary>
        /// Places the child at the summed heights of the earlier rows and at its column position,
        /// sized to its desired size.
        /// </summary>
        protected virtual void ArrangeChild(int itemIndex, UIElement child, Size finalSize)
        {
            int childrenPerRow = CalculateChildrenPerRow(finalSize);

            int line = (itemIndex) / childrenPerRow;
            int row = (itemIndex) % childrenPerRow;
            double sum = 0;
            for (int i = 0; i < line; ++i)
            {
                sum += colLineHeight[i];
            }

            // Spreads the leftover width as equal gaps between columns, so the first column is
            // flush left and the last flush right. Width 530 with ItemWidth 100 gives five columns
            // and a gap of 7.5, which puts column 4 at 430. A single column has no gap.
            double spacing = 0;
            if (childrenPerRow > 1)
            {
                spacing = (finalSize.Width - (childrenPerRow * ItemWidth)) / (childrenPerRow - 1);
            }

            child.Arrange(new Rect(row * ItemWidth + spacing * row, sum
                , child.DesiredSize.Width, child.DesiredSize.Height));
        }

        protected virtual int CalculateChildrenPerRow(Size availableSize)
        {
            // Arrange and Measure need to always agree on how many
            // elements fit in a row, so it's important that they use
            // this same logic (as opposed to e.g. using ActualWidth)

            int childrenPerRow;
            // An unbounded width uses the realized child count, and the check below turns zero
            // children into one column.
            if (availableSize.Width == Double.PositiveInfinity)
            {
                childrenPerRow = this.Children.Count;
            }
            else
            {
                // Floors width over ItemWidth with a minimum of one: width 530 and ItemWidth 100
                // give 5.
                childrenPerRow = Math.Max(1, (int)Math.Floor(availableSize.Width / ItemWidth));
            }
            if (childrenPerRow <= 0)
                childrenPerRow = 1;
            return childrenPerRow;
        }

        /// <summary>
        /// Recomputes the extent from the current item count and takes availableSize as the
        /// viewport, notifying the scroll owner only when one of them changed.
        /// </summary>
        protected void UpdateScrollInfo(Size availableSize)
        {
            ItemsControl owner = ItemsControl.GetItemsOwner(this);
            int itemCount = owner.HasItems ? owner.Items.Count : 0;

            Size extent = CalculateExtent(availableSize, itemCount);
            if (extent != _extent)
            {
                _extent = extent;
                if (_owner != null)
                    _owner.InvalidateScrollInfo();
            }

            if (availableSize != _viewport)
            {
                _viewport = availableSize;
                if (_owner != null)
                    _owner.InvalidateScrollInfo();
            }

            // A shrunk extent or a taller viewport can leave the offset past the end, so it is
            // clamped again once both are current.
            if (_offset.Y > 0 && _offset.Y + _viewport.Height > _extent.Height)
                SetVerticalOffset(_offset.Y);
        }

        #endregion

        #region IScrollInfo implementation

        public ScrollViewer ScrollOwner
        {
            get { return _owner; }
            set { _owner = value; }
        }

        /// <summary>
        /// The setter ignores its value and stores false, and the horizontal offset, line and page
        /// methods below do nothing, so content scrolls only vertically.
        /// </summary>
        public bool CanHorizontallyScroll
        {
            get { return _canHScroll; }
            set { _canHScroll = false; }
        }

        public bool CanVerticallyScroll
        {
            get { return _canVScroll; }
            set { _canVScroll = value; }
        }

        public double HorizontalOffset
        {
            get { return _offset.X; }
        }

        public double VerticalOffset
        {
            get { return _offset.Y; }
        }

        public double ExtentHeight
        {
            get { return _extent.Height; }
        }

        public double ExtentWidth
        {
            get { return _extent.Width; }
        }

        public double ViewportHeight
        {
            get { return _viewport.Height; }
        }

        public double ViewportWidth
        {
            get { return _viewport.Width; }
        }

        /// <summary>
        /// Line and wheel steps move 25 pixels, and SetVerticalOffset clamps the result.
        /// </summary>
        public void LineUp()
        {
            double offset = VerticalOffset - 25;
            
            SetVerticalOffset(offset);
        }

        public void LineDown()
        {
            double offset = VerticalOffset + 25;
           
            SetVerticalOffset(offset);
        }

        public void PageUp()
        {
            // A page is the viewport height, but never less than ItemWidth, so a tiny viewport
            // still advances by one estimated row.
            double pageHeightOffset = _viewport.Height;
            if (pageHeightOffset < ItemWidth)
                pageHeightOffset = ItemWidth;

            SetVerticalOffset(VerticalOffset - pageHeightOffset);
        }

        public void PageDown()
        {
            double pageHeightOffset = _viewport.Height;
            if (pageHeightOffset < ItemWidth)
                pageHeightOffset = ItemWidth;

            SetVerticalOffset(VerticalOffset + pageHeightOffset);
        }

        public void MouseWheelUp()
        {
           SetVerticalOffset(VerticalOffset - 25);
        }

        public void MouseWheelDown()
        {
            SetVerticalOffset(VerticalOffset + 25);
        }

        public void LineLeft()
        {

        }

        public void LineRight()
        {

        }

        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            return new Rect();
        }

        public void MouseWheelLeft()
        {
            throw new InvalidOperationException();
        }

        public void MouseWheelRight()
        {
            throw new InvalidOperationException();
        }

        public void PageLeft()
        {

        }

        public void PageRight()
        {

        }

        public void SetHorizontalOffset(double offset)
        {
            
        }

        /// <summary>
        /// Clamps the offset to [0, extent height − viewport height], or to 0 when the content
        /// fits; with extent 1000 and viewport 300, 900 becomes 700. It then notifies the owner,
        /// moves the transform and invalidates measure so the rows for the new offset get realized.
        /// </summary>
        public void SetVerticalOffset(double offset)
        {
            if (offset < 0 || _viewport.Height >= _extent.Height)
            {
                offset = 0;
            }
            else
            {
                if (offset + _viewport.Height >= _extent.Height)
                {
                    offset = _extent.Height - _viewport.Height;
                }
            }
            _offset.Y = offset;

            if (_owner != null)
                _owner.InvalidateScrollInfo();

            _trans.Y = -offset;

            // Force us to realize the correct children
            InvalidateMeasure();
        }
        /// <summary>
        /// Zeroes both offsets, then lets SetVerticalOffset reapply the transform and trigger a
        /// measure.
        /// </summary>
        private void ResetScrollInfo()
        {
            _offset.X = 0;
            _offset.Y = 0;
            SetVerticalOffset(0);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ResetScrollInfo();
        }
     
        #endregion

        /// <summary>
        /// Uses the panel's rendered size for the column count.
        /// </summary>
        public Rect GetChildRect(int itemIndex)
        {
            return GetChildRect(itemIndex, new Size(this.ActualWidth, this.ActualHeight));
        }

        /// <summary>
        /// Computes the same position as ArrangeChild but sizes the rectangle from colChildSize, so
        /// an item not yet measured reports ItemWidth by ItemWidth. itemIndex must be below the
        /// cached item count, and its row must exist in colLineHeight.
        /// </summary>
        protected virtual Rect GetChildRect(int itemIndex, Size finalSize)
        {
            int childrenPerRow = CalculateChildrenPerRow(finalSize);

            int line = (itemIndex) / childrenPerRow;
            int row = (itemIndex) % childrenPerRow;
            double sum = 0;
            for (int i = 0; i < line; ++i)
            {
                sum += colLineHeight[i];
            }

            double spacing = 0;
            if (childrenPerRow > 1)
            {
                spacing = (finalSize.Width - (childrenPerRow * ItemWidth)) / (childrenPerRow - 1);
            }

            return new Rect(row * ItemWidth + spacing * row, sum
                , colChildSize[itemIndex].Width, colChildSize[itemIndex].Height);
        }

        /// <summary>
        /// Removes every realized container from both the generator and the panel, last first,
        /// regardless of visibility; the next measure regenerates the visible ones.
        /// </summary>
        public void ReleaseItems()
        {
            UIElementCollection children = this.InternalChildren;
            IItemContainerGenerator generator = this.ItemContainerGenerator;

            for (int i = children.Count - 1; i >= 0; i--)
            {
                GeneratorPosition childGeneratorPos = new GeneratorPosition(i, 0);
                int itemIndex = generator.IndexFromGeneratorPosition(childGeneratorPos);
                generator.Remove(childGeneratorPos, 1);
                RemoveInternalChildRange(i, 1);
            }
        }
    }
}
