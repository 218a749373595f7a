using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace selmeRex.Maui.AppSource.Views.Controls;

/// <summary>
/// Вертикальная тень: градиент от <see cref="Color"/> к <see cref="TransparentColor"/>
/// сверху вниз (или снизу вверх, если <see cref="IsFromTop"/> равно false).
/// </summary>
public class VerticalShadow : ContentView
{
    public static readonly BindableProperty OffsetProperty = BindableProperty.Create(
        propertyName: nameof(Offset),
        returnType: typeof(float),
        declaringType: typeof(VerticalShadow),
        defaultValue: 1f,
        propertyChanged: OnShadowPropertyChanged);

    public static readonly BindableProperty ColorProperty = BindableProperty.Create(
        propertyName: nameof(Color),
        returnType: typeof(Color),
        declaringType: typeof(VerticalShadow),
        defaultValue: Colors.Black,
        propertyChanged: OnShadowPropertyChanged);

    public static readonly BindableProperty TransparentColorProperty = BindableProperty.Create(
        propertyName: nameof(TransparentColor),
        returnType: typeof(Color),
        declaringType: typeof(VerticalShadow),
        defaultValue: Colors.Transparent,
        propertyChanged: OnShadowPropertyChanged);

    public static readonly BindableProperty IsFromTopProperty = BindableProperty.Create(
        propertyName: nameof(IsFromTop),
        returnType: typeof(bool),
        declaringType: typeof(VerticalShadow),
        defaultValue: true,
        propertyChanged: OnShadowPropertyChanged);

    /// <summary>
    /// Доля высоты (от 0 до 1), на которой тень становится полностью прозрачной.
    /// </summary>
    public float Offset
    {
        get => (float)GetValue(OffsetProperty);
        set => SetValue(OffsetProperty, value);
    }

    /// <summary>
    /// Цвет тени у края.
    /// </summary>
    public Color Color
    {
        get => (Color)GetValue(ColorProperty);
        set => SetValue(ColorProperty, value);
    }

    /// <summary>
    /// Цвет, в который тень переходит.
    /// </summary>
    public Color TransparentColor
    {
        get => (Color)GetValue(TransparentColorProperty);
        set => SetValue(TransparentColorProperty, value);
    }

    /// <summary>
    /// Тень идёт от верхнего края (true) или от нижнего (false).
    /// </summary>
    public bool IsFromTop
    {
        get => (bool)GetValue(IsFromTopProperty);
        set => SetValue(IsFromTopProperty, value);
    }

    public VerticalShadow()
    {
        InputTransparent = true;
        UpdateBrush();
    }

    private static void OnShadowPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((VerticalShadow)bindable).UpdateBrush();
    }

    /// <summary>
    /// Пересоздаёт градиентную заливку по текущим свойствам.
    /// </summary>
    private void UpdateBrush()
    {
        var offset = Math.Clamp(Offset, 0f, 1f);

        Background = new LinearGradientBrush
        {
            StartPoint = IsFromTop ? new Point(0, 0) : new Point(0, 1),
            EndPoint = IsFromTop ? new Point(0, 1) : new Point(0, 0),
            GradientStops =
            {
                new GradientStop(Color ?? Colors.Black, 0),
                new GradientStop(TransparentColor ?? Colors.Transparent, offset)
            }
        };
    }
}
