// Stand-in for the Sharpnado.Tabs.Maui package, used because no registry here serves it.
// TabItem: one tab of a TabHostView, shown as a Label with its text. It is tapped like a Button
// (IButtonController.SendClicked), which selects it. SegmentedTabItem also fills a selected tab
// with SelectedTabColor.
namespace Sharpnado.Tabs;

public class TabItem : ContentView, IButtonController
{
    public static readonly BindableProperty LabelProperty =
        BindableProperty.Create(nameof(Label), typeof(string), typeof(TabItem), propertyChanged: OnLookChanged);

    public static readonly BindableProperty LabelSizeProperty =
        BindableProperty.Create(nameof(LabelSize), typeof(double), typeof(TabItem), 14d, propertyChanged: OnLookChanged);

    public static readonly BindableProperty SelectedLabelColorProperty =
        BindableProperty.Create(nameof(SelectedLabelColor), typeof(Color), typeof(TabItem), propertyChanged: OnLookChanged);

    public static readonly BindableProperty UnselectedLabelColorProperty =
        BindableProperty.Create(nameof(UnselectedLabelColor), typeof(Color), typeof(TabItem), propertyChanged: OnLookChanged);

    readonly Label label = new() { HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
    bool isSelected;

    public TabItem()
    {
        Content = label;
        UpdateLook();
    }

    public string Label
    {
        get => (string)GetValue(LabelProperty);
        set => SetValue(LabelProperty, value);
    }

    public double LabelSize
    {
        get => (double)GetValue(LabelSizeProperty);
        set => SetValue(LabelSizeProperty, value);
    }

    public Color SelectedLabelColor
    {
        get => (Color)GetValue(SelectedLabelColorProperty);
        set => SetValue(SelectedLabelColorProperty, value);
    }

    public Color UnselectedLabelColor
    {
        get => (Color)GetValue(UnselectedLabelColorProperty);
        set => SetValue(UnselectedLabelColorProperty, value);
    }

    /// <summary>
    /// Whether this is the host's selected tab.
    /// </summary>
    public bool IsSelected
    {
        get => isSelected;
        // Unlike Sharpnado, where IsSelected is a bindable property that can be set and bound from
        // outside, here it is a plain field that only the host sets, so a binding to it is never
        // notified of a change.
        internal set
        {
            isSelected = value;
            UpdateLook();
        }
    }

    internal TabHostView Host { get; set; }

    public void SendClicked()
    {
        if (IsEnabled)
            Host?.Select(this);
    }

    public void SendPressed()
    {
    }

    public void SendReleased()
    {
    }

    protected virtual void UpdateLook()
    {
        label.Text = Label;
        label.FontSize = LabelSize;
        label.TextColor = IsSelected ? SelectedLabelColor : UnselectedLabelColor;
    }

    protected static void OnLookChanged(BindableObject bindable, object oldValue, object newValue) =>
        ((TabItem)bindable).UpdateLook();
}

public class SegmentedTabItem : TabItem
{
    public static readonly BindableProperty SelectedTabColorProperty =
        BindableProperty.Create(nameof(SelectedTabColor), typeof(Color), typeof(SegmentedTabItem), propertyChanged: OnLookChanged);

    public Color SelectedTabColor
    {
        get => (Color)GetValue(SelectedTabColorProperty);
        set => SetValue(SelectedTabColorProperty, value);
    }

    protected override void UpdateLook()
    {
        base.UpdateLook();
        BackgroundColor = IsSelected ? SelectedTabColor : null;
    }
}
