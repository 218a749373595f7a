// Stand-in for the Sharpnado.Tabs.Maui package, used because no registry here serves it.
// ViewSwitcher: shows only its child at SelectedIndex; the other children get IsVisible = false.
namespace Sharpnado.Tabs;

public class ViewSwitcher : Grid
{
    public static readonly BindableProperty SelectedIndexProperty =
        BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(ViewSwitcher), 0, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((ViewSwitcher)b).UpdateVisibility());

    public int SelectedIndex
    {
        get => (int)GetValue(SelectedIndexProperty);
        set => SetValue(SelectedIndexProperty, value);
    }

    /// <summary>
    /// Whether switching is animated. Kept only: a text host does not animate.
    /// </summary>
    public bool Animate { get; set; }

    protected override void OnChildAdded(Element child)
    {
        base.OnChildAdded(child);
        UpdateVisibility();
    }

    void UpdateVisibility()
    {
        for (var i = 0; i < Children.Count; i++)
            if (Children[i] is VisualElement view)
                view.IsVisible = i == SelectedIndex;
    }
}
