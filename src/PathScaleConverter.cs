/*
 * Builds an open polyline geometry for a Path, scaled from a design size to the current size of a
 * parent element. values[0] is the Path, values[1] is the parent FrameworkElement, and values[2]
 * onward are point strings, the first of which is the start point.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace IxvoRo {
    public class PathScaleConverter : IMultiValueConverter {
        object IMultiValueConverter.Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {

            var path = values[0] as Path;
            Geometry resultValue = null;
            if (path != null && parameter != null && values.Length >= 3) {
                string[] _param = parameter.ToString().Split(new[] { "*" }, StringSplitOptions.None);

                if (!_param.Length.Equals(2)) {
                    return resultValue;
                }

                // The parameter is "width*height" of the space the points were drawn in.
                double[] sourceSize = new double[] { double.Parse(_param[0]), double.Parse(_param[1]) };//source width, source height
                FrameworkElement parent = values[1] as FrameworkElement;
                if (parent == null) {
                    return resultValue;
                }
                // E.g. source 100*50 with a parent 200 wide and 150 high gives ratios 2 and 3.
                double[] resizeRatio = new double[] { parent.Width / sourceSize[0], parent.Height / sourceSize[1] };

                PathGeometry geometry = new PathGeometry();

                PathFigure figure = new PathFigure();
                figure.IsClosed = false;
                figure.StartPoint = Point.Parse(values[2].ToString());

                for (int i = 3; i < values.Length; ++i) {
                    figure.Segments.Add(new LineSegment(Point.Parse(values[i].ToString()), true));
                }

                geometry.Figures.Add(figure);
                geometry.Transform = new ScaleTransform(resizeRatio[0], resizeRatio[1]);
                // As a side effect, the Path's stroke is set to twice the larger ratio (6 in that
                // example), so the line thickens with the scale.
                path.StrokeThickness = 2 * (resizeRatio[0] >= resizeRatio[1] ? resizeRatio[0] : resizeRatio[1]);
                resultValue = geometry;
            }
            return resultValue;
        }

        object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
