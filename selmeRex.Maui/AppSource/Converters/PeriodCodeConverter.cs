/*
 * Turns a six-digit period code, four year digits then two month digits, into a Russian month name
 * followed by the year for display in bindings. The code "999999" maps to a fixed label for
 * direct-contract services. Converting back from the view is not supported.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.Maui.Controls;

namespace selmeRex.Maui.AppSource.Converters
{
    public class PeriodCodeConverter : IValueConverter
	{
        public object? Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var regex = new Regex(@"^\d\d\d\d\d\d$", RegexOptions.IgnoreCase);
            string? strValue = value as string;
            string? result = null;
            // Checked before the pattern test because "999999" is also six digits and would
            // otherwise reach the month switch with month "99" and come back null.
            if (strValue == "999999") return "Услуги по прямым договорам";
            // Text that is not exactly six digits (or no text) is returned as it is.
            if (!regex.IsMatch(strValue ?? "")) return strValue;
            {
                // Example: "202403" gives month "03" and year "2024", so the result is "Март
                // 2024"; months outside 01 to 12, such as "202400", fall to default and return
                // null.
                switch (strValue.Substring(4, 2))
                {
                    case "01":
                        result = $"Январь {strValue.Substring(0, 4)}";
                        break;
                    case "02":
                        result = $"Февраль {strValue.Substring(0, 4)}";
                        break;
                    case "03":
                        result = $"Март {strValue.Substring(0, 4)}";
                        break;
                    case "04":
                        result = $"Апрель {strValue.Substring(0, 4)}";
                        break;
                    case "05":
                        result = $"Май {strValue.Substring(0, 4)}";
                        break;
                    case "06":
                        result = $"Июнь {strValue.Substring(0, 4)}";
                        break;
                    case "07":
                        result = $"Июль {strValue.Substring(0, 4)}";
                        break;
                    case "08":
                        result = $"Август {strValue.Substring(0, 4)}";
                        break;
                    case "09":
                        result = $"Сентябрь {strValue.Substring(0, 4)}";
                        break;
                    case "10":
                        result = $"Октябрь {strValue.Substring(0, 4)}";
                        break;
                    case "11":
                        result = $"Ноябрь {strValue.Substring(0, 4)}";
                        break;
                    case "12":
                        result = $"Декабрь {strValue.Substring(0, 4)}";
                        break;
                    default:
                        break;
                }
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Binding from the view back to the source throws, so bindings using this converter
            // must stay one-way.
            throw new NotImplementedException();
        }
	}
}
