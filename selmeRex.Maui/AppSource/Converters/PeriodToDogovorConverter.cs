using selmeRex.Core.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace selmeRex.Maui.AppSource.Converters;

/// <summary>
/// Each pass overwrites the result, so only the last item's contract is shown. An empty list, null
/// or a value that is not a list gives "". Every item must be a PayDebtModel.
/// </summary>
public class PeriodToDogovorConverter : IValueConverter
{
    public object? Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var items = value as IEnumerable<object> ?? [];
        string result = "";
        foreach (var item in items)
        {
            result = $"Договор: {((PayDebtModel)item).Dogovor}";
        }

        return result;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
