/*
 * Totals Sum and Fine over a list of PayDebtModel items and formats both as rubles with the ru-RU
 * culture, ignoring the culture passed in. An empty list gives two zero amounts.
 */
using selmeRex.Core.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace selmeRex.Maui.AppSource.Converters;

public class SumToSumFineConverter : IValueConverter
{
    public object? Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var items = value as IEnumerable<object>;
        if (items is null)
        {
            // A null or non-list value gets a bare "0.00" without the labels.
            return "0.00";
        }
        double sum = 0;
        double fine = 0;
        foreach (var item in items)
        {
            sum += ((PayDebtModel)item).Sum;
            fine += ((PayDebtModel)item).Fine;
        }

        return $"Сумма: {sum.ToString("c", new CultureInfo("ru-RU"))}, Пеня: {fine.ToString("c", new CultureInfo("ru-RU"))}";
        
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
