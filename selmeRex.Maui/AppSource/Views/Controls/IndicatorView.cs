/*
 * Draws a centred row of round dots for a paged view. Setting Count rebuilds the dots and then
 * colours them, while changing CurrentIndex or Color only recolours the dots already there. The
 * dot at CurrentIndex gets the full colour and every other dot gets the same colour at 30% alpha.
 * An index outside 0..Count-1, such as -1, therefore leaves every dot faded.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace selmeRex.Maui.AppSource.Views.Controls;

/// <summary>
/// Индикатор страниц: ряд точек, текущая точка закрашена цветом <see cref="Color"/>.
/// </summary>
public class IndicatorView : ContentView
{
    /// <summary>
    /// Размер точки.
    /// </summary>
    private const double DotSize = 6;

    /// <summary>
    /// Holds only the dot BoxViews. UpdateDotColors relies on child i being dot i.
    /// </summary>
    private readonly HorizontalStackLayout dotsLayout;

    public static readonly BindableProperty CountProperty = BindableProperty.Create(
        propertyName: nameof(Count),
        returnType: typeof(int),
        declaringType: typeof(IndicatorView),
        defaultValue: 0,
        propertyChanged: (bindable, oldValue, newValue) => ((IndicatorView)bindable).CreateDots());

    public static readonly BindableProperty CurrentIndexProperty = BindableProperty.Create(
        propertyName: nameof(CurrentIndex),
        returnType: typeof(int),
        declaringType: typeof(IndicatorView),
        defaultValue: 0,
        propertyChanged: (bindable, oldValue, newValue) => ((IndicatorView)bindable).UpdateDotColors());

    public static readonly BindableProperty ColorProperty = BindableProperty.Create(
        propertyName: nameof(Color),
        returnType: typeof(Color),
        declaringType: typeof(IndicatorView),
        defaultValue: Colors.Black,
        propertyChanged: (bindable, oldValue, newValue) => ((IndicatorView)bindable).UpdateDotColors());

    /// <summary>
    /// Количество точек.
    /// </summary>
    public int Count
    {
        get => (int)GetValue(CountProperty);
        set => SetValue(CountProperty, value);
    }

    /// <summary>
    /// Индекс текущей точки.
    /// </summary>
    public int CurrentIndex
    {
        get => (int)GetValue(CurrentIndexProperty);
        set => SetValue(CurrentIndexProperty, value);
    }

    /// <summary>
    /// Цвет текущей точки. Остальные точки закрашены им же, но полупрозрачно.
    /// </summary>
    public Color Color
    {
        get => (Color)GetValue(ColorProperty);
        set => SetValue(ColorProperty, value);
    }

    public IndicatorView()
    {
        // Spacing is set to the dot size, so each gap is as wide as one dot.
        dotsLayout = new HorizontalStackLayout
        {
            Spacing = DotSize,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };
        Content = dotsLayout;
    }

    /// <summary>
    /// Пересоздаёт точки по <see cref="Count"/>.
    /// </summary>
    private void CreateDots()
    {
        // Old dots are thrown away, not reused. A Count of zero or less leaves the row empty.
        dotsLayout.Children.Clear();

        for (int i = 0; i < Count; i++)
        {
            dotsLayout.Children.Add(new BoxView
            {
                WidthRequest = DotSize,
                HeightRequest = DotSize,
                CornerRadius = DotSize / 2
            });
        }

        // Needed because newly created BoxViews do not yet have the indicator colours.
        UpdateDotColors();
    }

    /// <summary>
    /// Закрашивает текущую точку цветом <see cref="Color"/>, остальные — полупрозрачным.
    /// </summary>
    private void UpdateDotColors()
    {
        // Falls back to black when Color is set to null.
        var color = Color ?? Colors.Black;

        for (int i = 0; i < dotsLayout.Children.Count; i++)
        {
            if (dotsLayout.Children[i] is BoxView dot)
            {
                // Example: with Count 3 and CurrentIndex 1, the dots are faded, full, faded.
                dot.Color = i == CurrentIndex ? color : color.WithAlpha(0.3f);
            }
        }
    }
}
