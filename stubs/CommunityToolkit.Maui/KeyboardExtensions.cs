// Stand-in for the CommunityToolkit.Maui package, used because no registry here serves it.
// The soft keyboard of a text input. A text host has no keyboard, so only its state is kept:
// IsKeyboardShowing, and KeyboardTarget, the input it was last shown for.
namespace CommunityToolkit.Maui.Core.Platform;

public static class KeyboardExtensions
{
    public static bool IsKeyboardShowing { get; private set; }

    public static ITextInput KeyboardTarget { get; private set; }

    public static Task<bool> ShowKeyboardAsync(this ITextInput textInput, CancellationToken token = default)
    {
        IsKeyboardShowing = true;
        KeyboardTarget = textInput;
        return Task.FromResult(true);
    }

    public static Task<bool> HideKeyboardAsync(this ITextInput textInput, CancellationToken token = default)
    {
        IsKeyboardShowing = false;
        return Task.FromResult(true);
    }
}
