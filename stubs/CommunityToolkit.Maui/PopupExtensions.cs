// Stand-in for the CommunityToolkit.Maui package, used because no registry here serves it.
// Shows popups over a page. A shown popup is added to OpenPopups (the last one is on top), which a
// host reads to show popups over the page, and its Parent is the page, so that its resources and
// dynamic resources resolve. Popup.Close / CloseAsync remove it.
using System.Collections.ObjectModel;

namespace CommunityToolkit.Maui.Views;

public static class PopupExtensions
{
    /// <summary>
    /// The popups shown and not yet closed, in the order they were shown.
    /// </summary>
    public static ObservableCollection<Popup> OpenPopups { get; } = new();

    public static void ShowPopup(this Page page, Popup popup)
    {
        popup.Result = new TaskCompletionSource<object>();
        popup.Parent = page;
        OpenPopups.Add(popup);
    }

    /// <summary>
    /// Shows the popup and waits until it is closed. Returns the result it was closed with; null
    /// when it was closed without one or when the token cancels it (which closes it).
    /// </summary>
    public static async Task<object> ShowPopupAsync(this Page page, Popup popup, CancellationToken token = default)
    {
        page.ShowPopup(popup);
        using (token.Register(() => popup.Close()))
            return await popup.Result.Task;
    }
}
