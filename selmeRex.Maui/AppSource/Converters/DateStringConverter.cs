/*
 * Rewrites the 14-digit timestamp at index 6 of a bound string into the current culture's date and
 * time text.
 */
using System.Globalization;

namespace selmeRex.Maui.AppSource.Converters
{
    public class DateStringConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            var sub = value as string;
            // Input shorter than 20 characters, or not matching the pattern, throws, and Replace
            // swaps every occurrence of the digits.
            var partToReplace = sub!.Substring(6, 14);
            var dateTime = DateTime.ParseExact(partToReplace, "yyyyMMddHHmmss", null);
            return sub.Replace(partToReplace, dateTime.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
