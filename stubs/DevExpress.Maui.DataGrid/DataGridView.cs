// Stand-in for the DevExpress.Maui.DataGrid package, used because no registry here serves it.
// DataGridView lists the rows of ItemsSource as child views of a VerticalStackLayout (Content),
// rebuilt when ItemsSource, its items or the columns change:
//  - a Label with the captions of the columns;
//  - when a column IsGrouped, per group (ordered by that column's SortOrder) a GroupRowView: the
//    column's GroupCaptionTemplate (or a Label with the group caption) and a Label with the
//    GroupSummaries; tapping it collapses or expands the group;
//  - per row of an expanded group (ordered by the other columns' SortOrder) a Label with the
//    row's column values, "value | value | …".
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;

namespace DevExpress.Maui.DataGrid;

public class DataGridView : ContentView
{
    public static readonly BindableProperty ItemsSourceProperty =
        BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(DataGridView),
            propertyChanged: (b, o, n) => ((DataGridView)b).OnItemsSourceChanged(o as IEnumerable, n as IEnumerable));

    readonly VerticalStackLayout rowsLayout = new();
    bool collapseAll;
    // Groups whose state differs from collapseAll, by group value.
    readonly HashSet<object> toggledGroups = new();

    public DataGridView()
    {
        Columns.CollectionChanged += (s, e) => Rebuild();
        GroupSummaries.CollectionChanged += (s, e) => Rebuild();
        Content = rowsLayout;
    }

    public IEnumerable ItemsSource
    {
        get => (IEnumerable)GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    public ObservableCollection<GridColumn> Columns { get; } = new();

    public ObservableCollection<GridColumnSummary> GroupSummaries { get; } = new();

    public TotalSummaryAppearance TotalSummaryAppearance { get; set; }

    /// <summary>
    /// How rows can be selected. Kept only: the stand-in has no selection.
    /// </summary>
    public SelectionMode SelectionMode { get; set; }

    /// <summary>
    /// Whether a row for filtering by column is shown. Kept only: the stand-in shows none.
    /// </summary>
    public bool ShowAutoFilterRow { get; set; }

    /// <summary>
    /// Collapses every group (true) or expands every group (false), also groups that appear later.
    /// </summary>
    public void CollapseAllGroups(bool collapse)
    {
        collapseAll = collapse;
        toggledGroups.Clear();
        Rebuild();
    }

    internal void ToggleGroup(object value)
    {
        if (!toggledGroups.Remove(value ?? DBNull.Value))
            toggledGroups.Add(value ?? DBNull.Value);
        Rebuild();
    }

    void OnItemsSourceChanged(IEnumerable oldItems, IEnumerable newItems)
    {
        if (oldItems is INotifyCollectionChanged oldCollection)
            oldCollection.CollectionChanged -= OnItemsChanged;
        if (newItems is INotifyCollectionChanged newCollection)
            newCollection.CollectionChanged += OnItemsChanged;
        Rebuild();
    }

    void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => Rebuild();

    void Rebuild()
    {
        rowsLayout.Children.Clear();
        var groupColumn = Columns.FirstOrDefault(c => c.IsGrouped);
        var valueColumns = Columns.Where(c => c != groupColumn).ToList();
        rowsLayout.Children.Add(new Label { Text = string.Join(" | ", valueColumns.Select(c => c.Caption ?? c.FieldName)) });

        IEnumerable<object> rows = ItemsSource?.Cast<object>().ToList() ?? new List<object>();
        foreach (var column in valueColumns.Where(c => c.SortOrder != ColumnSortOrder.None))
            rows = rows is IOrderedEnumerable<object> ordered
                ? (column.SortOrder == ColumnSortOrder.Ascending ? ordered.ThenBy(column.ValueOf) : ordered.ThenByDescending(column.ValueOf))
                : (column.SortOrder == ColumnSortOrder.Ascending ? rows.OrderBy(column.ValueOf) : rows.OrderByDescending(column.ValueOf));

        if (groupColumn == null)
        {
            foreach (var row in rows)
                rowsLayout.Children.Add(RowLabel(row, valueColumns));
            return;
        }

        var groups = rows.GroupBy(groupColumn.ValueOf).ToList();
        if (groupColumn.SortOrder == ColumnSortOrder.Ascending)
            groups = groups.OrderBy(g => g.Key).ToList();
        else if (groupColumn.SortOrder == ColumnSortOrder.Descending)
            groups = groups.OrderByDescending(g => g.Key).ToList();

        foreach (var group in groups)
        {
            var isCollapsed = collapseAll != toggledGroups.Contains(group.Key ?? DBNull.Value);
            var gridGroup = new GridGroup
            {
                FieldName = groupColumn.FieldName,
                Caption = groupColumn.Caption ?? groupColumn.FieldName,
                Value = group.Key,
                GroupText = string.Format(CultureInfo.CurrentCulture, groupColumn.GroupCaptionDisplayFormat ?? "{0}: {1}",
                    groupColumn.Caption ?? groupColumn.FieldName, group.Key),
                Items = group.ToList(),
                SummaryText = string.Join(" ", GroupSummaries.Select(s => s.GetText(group)))
            };
            rowsLayout.Children.Add(new GroupRowView(this, gridGroup, groupColumn.GroupCaptionTemplate, isCollapsed));
            if (!isCollapsed)
                foreach (var row in group)
                    rowsLayout.Children.Add(RowLabel(row, valueColumns));
        }
    }

    static Label RowLabel(object row, IEnumerable<GridColumn> columns) =>
        new() { Text = string.Join(" | ", columns.Select(c => c.GetText(row))) };
}

/// <summary>
/// A group of rows: the BindingContext of a column's GroupCaptionTemplate.
/// </summary>
public class GridGroup
{
    public string FieldName { get; init; }

    public string Caption { get; init; }

    public object Value { get; init; }

    /// <summary>
    /// The caption formatted with the column's GroupCaptionDisplayFormat.
    /// </summary>
    public string GroupText { get; init; }

    public IReadOnlyList<object> Items { get; init; }

    /// <summary>
    /// The group's summaries (DataGridView.GroupSummaries), separated by spaces.
    /// </summary>
    public string SummaryText { get; init; }
}

/// <summary>
/// The header of a group: its caption and summaries. It is tapped like a Button
/// (IButtonController.SendClicked), which collapses or expands the group.
/// </summary>
public class GroupRowView : VerticalStackLayout, IButtonController
{
    readonly DataGridView grid;

    internal GroupRowView(DataGridView grid, GridGroup group, DataTemplate captionTemplate, bool isCollapsed)
    {
        this.grid = grid;
        Group = group;
        IsCollapsed = isCollapsed;
        if (captionTemplate == null)
        {
            Children.Add(new Label { Text = $"{group.GroupText}  {group.SummaryText}".TrimEnd() });
            return;
        }

        var caption = (View)captionTemplate.CreateContent();
        caption.BindingContext = group;
        // A template typed for the rows (x:DataType of the row type) shows nothing for the group:
        // it gets the group's first row instead.
        if (!ShowsText(caption) && group.Items.Count > 0)
            caption.BindingContext = group.Items[0];
        Children.Add(caption);
        if (!string.IsNullOrEmpty(group.SummaryText))
            Children.Add(new Label { Text = group.SummaryText });
    }

    public GridGroup Group { get; }

    public bool IsCollapsed { get; }

    public void SendClicked() => grid.ToggleGroup(Group.Value);

    public void SendPressed()
    {
    }

    public void SendReleased()
    {
    }

    static bool ShowsText(IVisualTreeElement element) =>
        element is Label label && !string.IsNullOrEmpty(label.Text ?? label.FormattedText?.ToString())
        || element.GetVisualChildren().Any(ShowsText);
}
