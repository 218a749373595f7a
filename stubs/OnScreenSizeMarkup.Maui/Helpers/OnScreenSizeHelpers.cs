// Stand-in for the OnScreenSizeMarkup.Maui package, used because no registry here serves it.
// Picks a value by screen size; the screen is taken as medium-sized, as in OnScreenSizeExtension.
namespace OnScreenSizeMarkup.Maui.Helpers;

public class OnScreenSizeHelpers
{
    public static OnScreenSizeHelpers Instance { get; } = new OnScreenSizeHelpers();

    public T GetScreenSizeValue<T>(T bigFHD, T fHD, T medium, T lessMedium, T small, T verySmall) => medium;
}
