// Stand-in for the CommunityToolkit.Maui package, used because no registry here serves it.
// StateContainer: attached properties of a layout. StateViews lists views, each marked with a
// StateView.StateKey. When CurrentState equals one of those keys the layout shows only that view;
// for any other state (or none) it shows its own children again.
using System.Collections.ObjectModel;

namespace CommunityToolkit.Maui.Layouts;

public static class StateContainer
{
    public static readonly BindableProperty StateViewsProperty =
        BindableProperty.CreateAttached("StateViews", typeof(IList<View>), typeof(StateContainer), null,
            defaultValueCreator: CreateStateViews);

    public static readonly BindableProperty CurrentStateProperty =
        BindableProperty.CreateAttached("CurrentState", typeof(string), typeof(StateContainer), null,
            propertyChanged: (b, o, n) => ShowState(b as Layout));

    /// <summary>
    /// The layout's own children, kept while a state view is shown in their place.
    /// </summary>
    static readonly BindableProperty OwnChildrenProperty =
        BindableProperty.CreateAttached("OwnChildren", typeof(List<IView>), typeof(StateContainer), null);

    public static IList<View> GetStateViews(BindableObject layout) => (IList<View>)layout.GetValue(StateViewsProperty);

    public static void SetStateViews(BindableObject layout, IList<View> stateViews) => layout.SetValue(StateViewsProperty, stateViews);

    public static string GetCurrentState(BindableObject layout) => (string)layout.GetValue(CurrentStateProperty);

    public static void SetCurrentState(BindableObject layout, string state) => layout.SetValue(CurrentStateProperty, state);

    static object CreateStateViews(BindableObject layout)
    {
        var stateViews = new ObservableCollection<View>();
        // Views may be added after CurrentState is set, as XAML does.
        stateViews.CollectionChanged += (s, e) => ShowState(layout as Layout);
        return stateViews;
    }

    static void ShowState(Layout layout)
    {
        if (layout == null)
            return;
        var state = GetCurrentState(layout);
        var stateViews = GetStateViews(layout);
        var stateView = state == null ? null : stateViews.FirstOrDefault(v => StateView.GetStateKey(v) == state);
        var showingOwnChildren = !layout.Children.OfType<View>().Any(stateViews.Contains);
        if (showingOwnChildren)
        {
            if (stateView == null)
                return;
            layout.SetValue(OwnChildrenProperty, layout.Children.ToList());
        }
        else if (layout.Children.Count == 1 && layout.Children[0] == stateView)
            return;

        var ownChildren = (List<IView>)layout.GetValue(OwnChildrenProperty) ?? new List<IView>();
        layout.Children.Clear();
        if (stateView != null)
            layout.Children.Add(stateView);
        else
            foreach (var child in ownChildren)
                layout.Children.Add(child);
    }
}

public static class StateView
{
    public static readonly BindableProperty StateKeyProperty =
        BindableProperty.CreateAttached("StateKey", typeof(string), typeof(StateView), null);

    public static string GetStateKey(BindableObject view) => (string)view.GetValue(StateKeyProperty);

    public static void SetStateKey(BindableObject view, string key) => view.SetValue(StateKeyProperty, key);
}
