/*
 * Turns period codes into Russian month labels and maps month names or numbers back to codes. Each
 * method returns null for input it does not recognise.
 */
using selmeRex.Core.Interfaces.Services;

namespace selmeRex.Core.Services;
public class PeriodService : IPeriodService
{
    public string Convert(string value)
    {
        // The code 999999 is handled before parsing and gets the label Внешние instead of a month.
        if (value == "999999") { return "Внешние"; }

        // Expects yyyyMM: characters 4–5 pick the month and 0–3 the year, so 202403 gives Март
        // 2024. A string shorter than six characters throws ArgumentOutOfRangeException, and a
        // month outside 01–12 gives null.
        return value.Substring(4, 2) switch
        {
            "01" => $"Январь {value.Substring(0, 4)}",
            "02" => $"Февраль {value.Substring(0, 4)}",
            "03" => $"Март {value.Substring(0, 4)}",
            "04" => $"Апрель {value.Substring(0, 4)}",
            "05" => $"Май {value.Substring(0, 4)}",
            "06" => $"Июнь {value.Substring(0, 4)}",
            "07" => $"Июль {value.Substring(0, 4)}",
            "08" => $"Август {value.Substring(0, 4)}",
            "09" => $"Сентябрь {value.Substring(0, 4)}",
            "10" => $"Октябрь {value.Substring(0, 4)}",
            "11" => $"Ноябрь {value.Substring(0, 4)}",
            "12" => $"Декабрь {value.Substring(0, 4)}",
            _ => null
        };
    }

    public string ConvertBack(string value)
    {
        // Matches the bare month name only and returns a zero-padded number: Март gives 03, while
        // Март 2024 gives null.
        return value switch
        {
            "Январь" => "01",
            "Февраль" => "02",
            "Март" => "03",
            "Апрель" => "04",
            "Май" => "05",
            "Июнь" => "06",
            "Июль" => "07",
            "Август" => "08",
            "Сентябрь" => "09",
            "Октябрь" => "10",
            "Ноябрь" => "11",
            "Декабрь" => "12",
            _ => null
        };
    }

    public string ConvertMonthToString(string value)
    {
        // Takes unpadded numbers, so 3 gives Март, but 03, the form ConvertBack returns, gives
        // null.
        return value switch
        {
            "1" => "Январь",
            "2" => "Февраль",
            "3" => "Март",
            "4" => "Апрель",
            "5" => "Май",
            "6" => "Июнь",
            "7" => "Июль",
            "8" => "Август",
            "9" => "Сентябрь",
            "10" => "Октябрь",
            "11" => "Ноябрь",
            "12" => "Декабрь",
            _ => null
        };
    }
}
