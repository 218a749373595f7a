// Stand-in for the SimpleToolkit.Core package, used because no registry here serves it.
// Safe area of a window: the insets the system bars take. A text host has no system bars, so the
// safe area is always Thickness.Zero: subscribing calls the handler once with it, and it never
// changes afterwards. The window must be the page's own: null (a page not shown yet) throws, as on a
// phone, where the insets are read from the window.
namespace SimpleToolkit.Core;

public static class SafeAreaExtensions
{
    public static void SubscribeToSafeAreaChanges(this Window window, Action<Thickness> safeAreaChanged)
    {
        ArgumentNullException.ThrowIfNull(window);
        safeAreaChanged?.Invoke(Thickness.Zero);
    }

    public static void UnsubscribeFromSafeAreaChanges(this Window window, Action<Thickness> safeAreaChanged)
    {
    }
}
