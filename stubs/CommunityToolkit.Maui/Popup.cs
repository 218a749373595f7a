// Stand-in for the CommunityToolkit.Maui package, used because no registry here serves it.
// Popup: a view shown over a page with page.ShowPopup / ShowPopupAsync (PopupExtensions), which
// adds it to PopupExtensions.OpenPopups. Close / CloseAsync remove it from there and hand the
// result to the ShowPopupAsync call that showed it.
namespace CommunityToolkit.Maui.Views;

public class Popup : ContentView
{
    /// <summary>
    /// The colour of the popup's window, behind its Content.
    /// </summary>
    public Color Color { get; set; }

    /// <summary>
    /// Whether a tap outside the popup closes it. Kept only: a text host has no outside to tap.
    /// </summary>
    public bool CanBeDismissedByTappingOutsideOfPopup { get; set; } = true;

    internal TaskCompletionSource<object> Result { get; set; }

    /// <summary>
    /// Closes the popup with the given result. Does nothing when it is not open.
    /// </summary>
    public void Close(object result = null)
    {
        if (!PopupExtensions.OpenPopups.Remove(this))
            return;
        Parent = null;
        Result?.TrySetResult(result);
    }

    public Task CloseAsync(object result = null)
    {
        Close(result);
        return Task.CompletedTask;
    }
}
