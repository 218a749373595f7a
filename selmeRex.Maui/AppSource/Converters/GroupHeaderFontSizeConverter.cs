/*
 * One-way binding converter with a constant result; ConvertBack throws NotImplementedException, so
 * a TwoWay binding that pushes a value back would fail.
 */
using System.Globalization;

namespace selmeRex.Maui.AppSource.Converters
{
    public class GroupHeaderFontSizeConverter : IValueConverter
    {
        /// <summary>
        /// The returned value is a boxed int, not a double.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns 12 for every input, ignoring value and parameter.
            return 12;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
