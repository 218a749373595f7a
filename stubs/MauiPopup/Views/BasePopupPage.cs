// Stand-in for the MauiPopup package, used because no registry here serves it.
// BasePopupPage: a page shown over the current one with PopupAction.DisplayPopup.
namespace MauiPopup.Views;

public class BasePopupPage : ContentPage
{
    public static readonly BindableProperty MarginProperty =
        BindableProperty.Create(nameof(Margin), typeof(Thickness), typeof(BasePopupPage), Thickness.Zero);

    /// <summary>
    /// The space around the popup.
    /// </summary>
    public Thickness Margin
    {
        get => (Thickness)GetValue(MarginProperty);
        set => SetValue(MarginProperty, value);
    }

    /// <summary>
    /// Whether a tap outside the popup closes it. Kept only: a text host has no outside to tap.
    /// </summary>
    public bool IsCloseOnBackgroundClick { get; set; } = true;

    internal TaskCompletionSource<object> Result { get; set; }

    /// <summary>
    /// The page the popup was shown over.
    /// </summary>
    internal Page CoveredPage { get; set; }
}
