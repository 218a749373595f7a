// Stand-in for the OnScreenSizeMarkup.Maui package, used because no registry here serves it.
// The package's settings.
namespace OnScreenSizeMarkup.Maui;

public class Manager
{
    public static Manager Current { get; } = new Manager();

    /// <summary>
    /// Whether screen sizes are judged by physical pixels rather than device-independent units.
    /// Kept only; the stand-in always takes the screen as medium-sized.
    /// </summary>
    public bool UseNativeScreenResolution { get; set; }
}
