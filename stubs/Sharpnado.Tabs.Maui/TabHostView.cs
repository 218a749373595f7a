// Stand-in for the Sharpnado.Tabs.Maui package, used because no registry here serves it.
// TabHostView: a row of tabs (Tabs) of which the one at SelectedIndex is selected. Tapping a tab
// selects it. Bind SelectedIndex to a ViewSwitcher's SelectedIndex to switch views with the tabs.
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Sharpnado.Tabs;

public enum TabType
{
    Fixed
}

public class TabHostView : ContentView
{
    public static readonly BindableProperty SelectedIndexProperty =
        BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(TabHostView), 0, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((TabHostView)b).UpdateTabs());

    public static readonly BindableProperty SegmentedOutlineColorProperty =
        BindableProperty.Create(nameof(SegmentedOutlineColor), typeof(Color), typeof(TabHostView));

    readonly HorizontalStackLayout tabsLayout = new();

    public TabHostView()
    {
        Tabs.CollectionChanged += OnTabsChanged;
        Content = tabsLayout;
    }

    public ObservableCollection<TabItem> Tabs { get; } = new();

    public int SelectedIndex
    {
        get => (int)GetValue(SelectedIndexProperty);
        set => SetValue(SelectedIndexProperty, value);
    }

    public Color SegmentedOutlineColor
    {
        get => (Color)GetValue(SegmentedOutlineColorProperty);
        set => SetValue(SegmentedOutlineColorProperty, value);
    }

    public double CornerRadius { get; set; }

    public bool IsSegmented { get; set; }

    public bool SegmentedHasSeparator { get; set; }

    public TabType TabType { get; set; }

    internal void Select(TabItem tab)
    {
        var index = Tabs.IndexOf(tab);
        if (index >= 0)
            SelectedIndex = index;
    }

    void OnTabsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        tabsLayout.Children.Clear();
        foreach (var tab in Tabs)
        {
            tab.Host = this;
            tabsLayout.Children.Add(tab);
        }
        UpdateTabs();
    }

    void UpdateTabs()
    {
        for (var i = 0; i < Tabs.Count; i++)
            Tabs[i].IsSelected = i == SelectedIndex;
    }
}
