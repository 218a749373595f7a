// Stand-in for the DevExpress.Maui.DataGrid package, used because no registry here serves it.
// A summary of one column over the rows of each group, e.g. the sum of "Summ".
using System.Globalization;

namespace DevExpress.Maui.DataGrid;

public enum SummaryType
{
    Sum
}

public class GridColumnSummary
{
    public string FieldName { get; set; }

    public SummaryType Type { get; set; }

    /// <summary>
    /// Format of the summary text, with the value as {0}, e.g. "Сумма: {0:0.00}".
    /// </summary>
    public string DisplayFormat { get; set; }

    internal string GetText(IEnumerable<object> rows)
    {
        var sum = rows.Sum(row => Convert.ToDouble(row?.GetType().GetProperty(FieldName)?.GetValue(row) ?? 0d, CultureInfo.CurrentCulture));
        return string.Format(CultureInfo.CurrentCulture, DisplayFormat ?? "{0}", sum);
    }
}

/// <summary>
/// The look of the total summary row. Kept only: the stand-in shows no total summaries.
/// </summary>
public class TotalSummaryAppearance
{
    public Thickness Padding { get; set; }
}
