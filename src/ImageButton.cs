using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace IxvoRo
{
    /// <summary>
    /// A button that shows one frame of a strip image for its state: normal, mouse over, pressed
    /// and disabled, in that order from left to right.
    /// </summary>
    public class ImageButton : Button
    {
        private List<CroppedBitmap> listFrame = new List<CroppedBitmap>();
        private Image imgFrame = new Image();

        /// <summary>
        /// Cuts count frames of width by height, side by side from (x, y), out of the image at uri.
        /// </summary>
        public void SetImageFromResource(int x, int y, int width, int height, Uri uri, int count)
        {
            BitmapImage bitmap = new BitmapImage(uri);
            listFrame.Clear();
            for (int i = 0; i < count; i++)
            {
                listFrame.Add(new CroppedBitmap(bitmap, new Int32Rect(x + width * i, y, width, height)));
            }
            Content = imgFrame;
            UpdateFrame();
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == IsEnabledProperty || e.Property == IsPressedProperty || e.Property == IsMouseOverProperty)
            {
                UpdateFrame();
            }
        }

        /// <summary>
        /// A strip with fewer frames than the state's index shows its last frame.
        /// </summary>
        private void UpdateFrame()
        {
            if (listFrame.Count == 0)
                return;

            int nIndex = 0;
            if (IsEnabled == false)
                nIndex = 3;
            else if (IsPressed)
                nIndex = 2;
            else if (IsMouseOver)
                nIndex = 1;
            imgFrame.Source = listFrame[Math.Min(nIndex, listFrame.Count - 1)];
        }
    }
}
