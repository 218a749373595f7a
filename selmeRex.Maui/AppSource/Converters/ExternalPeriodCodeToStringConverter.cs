/*
 * Reduces a bound sequence of payment records to a single organisation name for display: the last
 * element's, or an empty string for a null, non-sequence or empty value.
 */
using selmeRex.Core.Models;
using System.Collections.Generic;
using System.Globalization;

namespace selmeRex.Maui.AppSource.Converters
{
    public class ExternalPeriodCodeToStringConverter : IValueConverter
    {
        public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            var sub = value as IEnumerable<object> ?? [];
            var result = "";
            // Every element is cast to PayDebtModel, so any other element type throws.
            foreach (PayDebtModel model in sub)
                result = model.OrgName;
            return result!;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
