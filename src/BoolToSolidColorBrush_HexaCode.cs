/*
 * Picks one of two colours for a bound boolean and wraps it in a new SolidColorBrush; the binding
 * is one-way only, since ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace IxvoRo {
    //value=bool, parameter="color if true*color if false"
    public class BoolToSolidColorBrush_HexaCode : IValueConverter {
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            SolidColorBrush retColor = null;

            if (parameter != null) {
                // The parameter holds two colour strings joined by '*', e.g. "#00FF00*#FF0000":
                // index 0 is used when the value equals true, index 1 for anything else.
                string[] colorString = parameter.ToString().Split(new[] { "*" }, StringSplitOptions.None);

                if (value.Equals(true)) {
                    retColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(colorString[0]));
                } else {
                    retColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(colorString[1]));
                }
            }
            return retColor;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
