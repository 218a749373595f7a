// Stand-in for the DevExpress.Maui.DataGrid package, used because no registry here serves it.
// The columns of a DataGridView: each shows the property FieldName of the rows. A column with
// IsGrouped groups the rows by its value; SortOrder sorts the groups (grouped column) or the rows.
using System.Globalization;

namespace DevExpress.Maui.DataGrid;

public enum ColumnSortOrder
{
    None,
    Ascending,
    Descending
}

public abstract class GridColumn
{
    public string FieldName { get; set; }

    public string Caption { get; set; }

    public bool IsGrouped { get; set; }

    public ColumnSortOrder SortOrder { get; set; }

    /// <summary>
    /// Format of the cell text, with the value as {0}, e.g. "{0:0.00}".
    /// </summary>
    public string DisplayFormat { get; set; }

    /// <summary>
    /// Format of a group's caption, with the caption as {0} and the group's value as {1}.
    /// </summary>
    public string GroupCaptionDisplayFormat { get; set; }

    /// <summary>
    /// The view of a group's caption. Its BindingContext is the GridGroup.
    /// </summary>
    public DataTemplate GroupCaptionTemplate { get; set; }

    public double Width { get; set; }

    public double FontSize { get; set; }

    public double HeaderFontSize { get; set; }

    public TextAlignment HorizontalContentAlignment { get; set; }

    internal object ValueOf(object row) => row?.GetType().GetProperty(FieldName)?.GetValue(row);

    internal string GetText(object row)
    {
        var value = ValueOf(row);
        return DisplayFormat == null ? Convert.ToString(value, CultureInfo.CurrentCulture) : string.Format(CultureInfo.CurrentCulture, DisplayFormat, value);
    }
}

public class TextColumn : GridColumn
{
}

public class NumberColumn : GridColumn
{
}
