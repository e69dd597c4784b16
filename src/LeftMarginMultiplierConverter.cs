/*
 * Turns a TreeViewItem into a left margin of Length per level of depth, e.g. Length 19 at depth 2
 * gives a left margin of 38; anything else yields a zero Thickness.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace IxvoRo {
    public class LeftMarginMultiplierConverter : IValueConverter {
        public double Length { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            TreeViewItem item = value as TreeViewItem;

            if (item == null)
                return new Thickness(0);

            return new Thickness(Length * item.GetDepth(), 0, 0, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
