/*
 * Drops the first item of a sequence of shell items. GetWithoutFirst skips it lazily and ToList
 * copies the rest into a list, so the binding gets a concrete collection. For items A, B, C it
 * yields B, C, and a single item gives an empty list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Maui.Controls;

namespace selmeRex.Maui.AppSource.Converters
{
    public class WithoutFirstConverter : IValueConverter
    {
        public object? Convert(object? value, Type? targetType, object parameter, CultureInfo culture)
        {
            if (value is null) return null;
            var enumerable = value as IEnumerable<BaseShellItem>;
            return GetWithoutFirst(enumerable).ToList();
        }

        public object? ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        IEnumerable<BaseShellItem> GetWithoutFirst(IEnumerable<BaseShellItem> enumerable)
        {
            bool isFirst = true;
            foreach(var item in enumerable)
            {
                if (isFirst)
                {
                    isFirst = false;
                    continue;
                }
                yield return item;
            }
        }
    }
}
