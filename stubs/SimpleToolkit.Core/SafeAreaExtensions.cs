// Stand-in for the SimpleToolkit.Core package, used because no registry here serves it.
// Safe area of a window: the insets the system bars take. A text host has no system bars, so the
// safe area is always Thickness.Zero: subscribing calls the handler once with it, and it never
// changes afterwards. The window may be null (pages call this before they are shown).
namespace SimpleToolkit.Core;

public static class SafeAreaExtensions
{
    public static void SubscribeToSafeAreaChanges(this Window window, Action<Thickness> safeAreaChanged)
    {
        safeAreaChanged?.Invoke(Thickness.Zero);
    }

    public static void UnsubscribeFromSafeAreaChanges(this Window window, Action<Thickness> safeAreaChanged)
    {
    }
}
