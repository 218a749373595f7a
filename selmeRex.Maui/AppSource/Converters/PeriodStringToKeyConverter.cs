using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.Maui.Controls;

namespace selmeRex.Maui.AppSource.Converters
{
	/// <summary>
	/// Reduces a period to one of three keys. "999999" stays as it is, any other six-digit code
	/// becomes "000000", and everything else becomes "Ext".
	/// </summary>
	public class PeriodStringToKeyConverter : IValueConverter
	{
        public object? Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string? periodValue = value as string;
            var regex = new Regex(@"^\d\d\d\d\d\d$", RegexOptions.IgnoreCase);
            // Must come before the pattern test, which "999999" would also pass.
            if (periodValue == "999999") return periodValue; //услуги с прямым договором без разбивки по периоду
            if (regex.IsMatch(periodValue ?? "")) return "000000"; //услуги по ук с разбивкой по периоду
            return "Ext"; //услуги другие(не начислено, сумма баланса)
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
