// Stand-in for the InputKit.Maui package, used because no registry here serves it.
// RadioButton: a CheckBox (the circle) and a Label (Text) side by side. Tapping it
// (IButtonController.SendClicked) or checking its CheckBox checks it; checking one unchecks the
// other RadioButtons of its RadioButtonGroupView. Checked is raised whenever IsChecked changes.
namespace InputKit.Shared.Controls;

public class RadioButton : ContentView, IButtonController
{
    public static readonly BindableProperty IsCheckedProperty =
        BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(RadioButton), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((RadioButton)b).OnIsCheckedChanged((bool)n));

    public static readonly BindableProperty TextProperty =
        BindableProperty.Create(nameof(Text), typeof(string), typeof(RadioButton),
            propertyChanged: (b, o, n) => ((RadioButton)b).label.Text = (string)n);

    public static readonly BindableProperty TextFontSizeProperty =
        BindableProperty.Create(nameof(TextFontSize), typeof(double), typeof(RadioButton), 14d,
            propertyChanged: (b, o, n) => ((RadioButton)b).label.FontSize = (double)n);

    public static readonly BindableProperty TextColorProperty =
        BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(RadioButton),
            propertyChanged: (b, o, n) => ((RadioButton)b).label.TextColor = (Color)n);

    public static readonly BindableProperty ColorProperty =
        BindableProperty.Create(nameof(Color), typeof(Color), typeof(RadioButton),
            propertyChanged: (b, o, n) => ((RadioButton)b).box.Color = (Color)n);

    /// <summary>
    /// CircleColor is only stored in this stub: no change handler passes it to the CheckBox, so the
    /// circle's outline keeps its default colour, whereas in InputKit this property colours the
    /// radio button's circle.
    /// </summary>
    public static readonly BindableProperty CircleColorProperty =
        BindableProperty.Create(nameof(CircleColor), typeof(Color), typeof(RadioButton));

    readonly CheckBox box = new() { VerticalOptions = LayoutOptions.Center };
    readonly Label label = new() { VerticalOptions = LayoutOptions.Center, FontSize = 14 };

    public RadioButton()
    {
        box.CheckedChanged += (s, e) => IsChecked = e.Value;
        Content = new HorizontalStackLayout { Spacing = 5, Children = { box, label } };
    }

    public bool IsChecked
    {
        get => (bool)GetValue(IsCheckedProperty);
        set => SetValue(IsCheckedProperty, value);
    }

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    public double TextFontSize
    {
        get => (double)GetValue(TextFontSizeProperty);
        set => SetValue(TextFontSizeProperty, value);
    }

    public Color TextColor
    {
        get => (Color)GetValue(TextColorProperty);
        set => SetValue(TextColorProperty, value);
    }

    /// <summary>
    /// The colour of the check mark.
    /// </summary>
    public Color Color
    {
        get => (Color)GetValue(ColorProperty);
        set => SetValue(ColorProperty, value);
    }

    /// <summary>
    /// The colour of the circle's outline.
    /// </summary>
    public Color CircleColor
    {
        get => (Color)GetValue(CircleColorProperty);
        set => SetValue(CircleColorProperty, value);
    }

    public event EventHandler Checked;

    public void SendClicked()
    {
        if (IsEnabled)
            IsChecked = true;
    }

    public void SendPressed()
    {
    }

    public void SendReleased()
    {
    }

    void OnIsCheckedChanged(bool isChecked)
    {
        box.IsChecked = isChecked;
        if (isChecked)
            FindGroup()?.Select(this);
        Checked?.Invoke(this, EventArgs.Empty);
    }

    RadioButtonGroupView FindGroup()
    {
        for (var parent = Parent; parent != null; parent = parent.Parent)
            if (parent is RadioButtonGroupView group)
                return group;
        return null;
    }
}
