namespace selmeRex.Core.Models;

/// <summary>
/// Месяцы года (номер месяца от 1 до 12)
/// </summary>
public enum Month
{
    January = 1,
    February,
    March,
    April,
    May,
    June,
    July,
    August,
    September,
    October,
    November,
    December
}
