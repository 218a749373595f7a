/*
 * Uses a bound value's text as a resource key, showing the localized string or else the key
 * itself.
 */
using System.Globalization;
using static selmeRex.Core.Localization;

namespace selmeRex.Maui.AppSource.Converters
{
    public class LocalizationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value throws here, and a missing or empty resource falls through to the raw
            // text.
            var text = ResourceManager.GetString(value.ToString());
            if (!string.IsNullOrEmpty(text))
                return text;
            return value.ToString();
        }

        public object? ConvertBack(object? value, Type? targetType, object? parameter, CultureInfo? culture)
        {
            return null;
        }
    }
}
