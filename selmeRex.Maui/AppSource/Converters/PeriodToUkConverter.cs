using selmeRex.Core.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace selmeRex.Maui.AppSource.Converters;

/// <summary>
/// Each pass overwrites the result, so only the last item's company name is shown. An empty list,
/// null or a value that is not a list gives "". Items must be PayDebtModel.
/// </summary>
public class PeriodToUkConverter : IValueConverter
{
    public object? Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var items = value as IEnumerable<object> ?? [];
        string result = "";
        foreach (var item in items)
        {
            result = $"УК: {((PayDebtModel)item).UkName}";
        }

        return result;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
