using Microsoft.Maui.Controls;
using selmeRex.Maui.AppSource.Models;

namespace selmeRex.Maui.AppSource.Views.Controls;

/// <summary>
/// Элемент карусели счётчиков: фотография счётчика с масштабом <see cref="ImageScale"/>.
/// Контекст привязки — <see cref="CounterCarouselItemViewModel"/>.
/// </summary>
public class CounterCoverFlowItem : ContentView
{
    /// <summary>
    /// Длительность анимации масштаба в миллисекундах.
    /// </summary>
    private const uint ScaleAnimationLength = 250;

    private readonly Image image;

    public static readonly BindableProperty ImageScaleProperty = BindableProperty.Create(
        propertyName: nameof(ImageScale),
        returnType: typeof(double),
        declaringType: typeof(CounterCoverFlowItem),
        defaultValue: 1d,
        propertyChanged: (bindable, oldValue, newValue) => ((CounterCoverFlowItem)bindable).UpdateImageScale());

    public static readonly BindableProperty IsImageScaleAnimatedProperty = BindableProperty.Create(
        propertyName: nameof(IsImageScaleAnimated),
        returnType: typeof(bool),
        declaringType: typeof(CounterCoverFlowItem),
        defaultValue: false);

    /// <summary>
    /// Масштаб фотографии счётчика.
    /// </summary>
    public double ImageScale
    {
        get => (double)GetValue(ImageScaleProperty);
        set => SetValue(ImageScaleProperty, value);
    }

    /// <summary>
    /// Анимировать ли изменение масштаба.
    /// </summary>
    public bool IsImageScaleAnimated
    {
        get => (bool)GetValue(IsImageScaleAnimatedProperty);
        set => SetValue(IsImageScaleAnimatedProperty, value);
    }

    public CounterCoverFlowItem()
    {
        image = new Image
        {
            Aspect = Aspect.AspectFit,
            Scale = ImageScale
        };
        Content = image;
    }

    /// <inheritdoc/>
    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();

        image.Source = (BindingContext as CounterCarouselItemViewModel)?.Counter?.CounterImage;
    }

    /// <summary>
    /// Применяет <see cref="ImageScale"/> к фотографии: с анимацией или сразу.
    /// </summary>
    private async void UpdateImageScale()
    {
        if (IsImageScaleAnimated)
        {
            await image.ScaleToAsync(ImageScale, ScaleAnimationLength);
        }
        else
        {
            image.Scale = ImageScale;
        }
    }
}
