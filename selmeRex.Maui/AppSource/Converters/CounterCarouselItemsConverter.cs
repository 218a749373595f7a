/*
 * Wraps each bound counter model in a carousel item view model, tagged with its zero-based
 * position in enumeration order.
 */
using selmeRex.Core.Models;
using selmeRex.Maui.AppSource.Models;
using System.Collections.Generic;
using System.Globalization;

namespace selmeRex.Maui.AppSource.Converters
{
    public class CounterCarouselItemsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var result = new List<CounterCarouselItemViewModel>();
            // A null or non-counter value yields an empty list, and each call builds fresh items,
            // so scale settings on earlier items are not kept.
            if (value is IEnumerable<CounterModel> counters)
            {
                int i = 0;
                foreach (var c in counters)
                {
                    result.Add(new CounterCarouselItemViewModel { Counter = c, Position = i });
                    i++;
                }
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
