/*
 * Turns a six-digit year-and-month period code into a Russian month label for data binding. The
 * special code "999999" gets a fixed label, other non-matching input passes through unchanged, and
 * only forward conversion is supported.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.Maui.Controls;

namespace selmeRex.Maui.AppSource.Converters;

/// <summary>
/// Same mapping as PeriodCodeConverter, so "202412" gives "Декабрь 2024". An unknown month such as
/// "202413" gives an empty string instead of null.
/// </summary>
public class PeriodCodeToPeriodStringConverter : IValueConverter
{
	public object? Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		string result = "";
		var regex = new Regex(@"^\d\d\d\d\d\d$", RegexOptions.IgnoreCase);
		var strValue = value as string;
		// Checked first because "999999" also matches the six-digit pattern.
		if (strValue == "999999") return "Услуги по прямым договорам";
		// A value that is not a string, or text that is not exactly six digits, is returned as it
		// is, so null stays null.
		if (!regex.IsMatch(strValue ?? "")) return strValue;
		
		// The pattern guarantees six characters, so both substrings are in range: "202405" gives
		// month "05" and year "2024", producing "Май 2024".
		switch (strValue.Substring(4,2))
		{
			case "01":
			    result = $"Январь {strValue.Substring(0,4)}";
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
		}

		return result;
	}

	/// <summary>
	/// Converting a label back to a code is not supported and always throws.
	/// </summary>
	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		throw new NotImplementedException();
	}
}
