// Stand-in for the SimpleToolkit.Core package, used because no registry here serves it.
// Icon: an image (Source, Aspect) drawn in one colour, TintColor.
namespace SimpleToolkit.Core;

public class Icon : Image
{
    public static readonly BindableProperty TintColorProperty =
        BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(Icon));

    public Color TintColor
    {
        get => (Color)GetValue(TintColorProperty);
        set => SetValue(TintColorProperty, value);
    }
}
