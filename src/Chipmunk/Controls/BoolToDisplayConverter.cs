using System.Globalization;

namespace Chipmunk.Controls
{
    /// <summary>
    /// Turns a bool into whether a view is shown. The parameter "Inverted" shows the view when the
    /// value is false.
    /// </summary>
    public class BoolToDisplayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool shown = value is bool b && b;
            if ("Inverted".Equals(parameter as string, StringComparison.OrdinalIgnoreCase))
            {
                shown = !shown;
            }
            return shown;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, targetType, parameter, culture);
        }
    }
}
