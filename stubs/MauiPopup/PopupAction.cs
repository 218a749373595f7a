// Stand-in for the MauiPopup package, used because no registry here serves it.
// PopupAction shows and closes popup pages. A shown popup is added to OpenPopups (the last one is
// on top), which a host reads to show popups over the page; ClosePopup closes the top one and
// hands its result to the DisplayPopup call that showed it. A popup page covers the current page
// as a modal page would: that page disappears while the popup is open and appears again (its
// OnAppearing runs) when the popup closes.
using System.Collections.ObjectModel;
using MauiPopup.Views;

namespace MauiPopup;

public static class PopupAction
{
    /// <summary>
    /// The popups shown and not yet closed, in the order they were shown.
    /// </summary>
    public static ObservableCollection<BasePopupPage> OpenPopups { get; } = new();

    /// <summary>
    /// Shows the popup over the current page and waits until it is closed. Returns the result it
    /// was closed with, or default(T) when that is not a T.
    /// </summary>
    public static async Task<T> DisplayPopup<T>(BasePopupPage popup)
    {
        var page = CurrentPage();
        popup.Result = new TaskCompletionSource<object>();
        popup.CoveredPage = page;
        // Parented to the page it covers, so that resources and dynamic resources resolve.
        popup.Parent = page ?? (Element)Application.Current;
        OpenPopups.Add(popup);
        (page as IPageController)?.SendDisappearing();
        ((IPageController)popup).SendAppearing();
        var result = await popup.Result.Task;
        return result is T value ? value : default;
    }

    /// <summary>
    /// Closes the top popup with the given result. Does nothing when no popup is open.
    /// </summary>
    public static Task ClosePopup(object result)
    {
        if (OpenPopups.Count > 0)
        {
            var popup = OpenPopups[^1];
            OpenPopups.RemoveAt(OpenPopups.Count - 1);
            ((IPageController)popup).SendDisappearing();
            popup.Parent = null;
            // The result first: whoever awaits it (on the UI thread) gets it before the covered
            // page's OnAppearing runs.
            popup.Result?.TrySetResult(result);
            (popup.CoveredPage as IPageController)?.SendAppearing();
        }
        return Task.CompletedTask;
    }

    /// <summary>
    /// The page on top: the top popup, else the top modal page, else the window's page (the
    /// current page of a Shell or NavigationPage).
    /// </summary>
    static Page CurrentPage()
    {
        if (OpenPopups.Count > 0)
            return OpenPopups[^1];
        var page = Application.Current?.Windows.FirstOrDefault()?.Page;
        page = page?.Navigation.ModalStack.LastOrDefault() ?? page;
        while (page is Shell or NavigationPage)
            page = page is Shell shell ? shell.CurrentPage : ((NavigationPage)page).CurrentPage;
        return page;
    }
}
