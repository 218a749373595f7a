// Stand-in for the OnScreenSizeMarkup.Maui package, used because no registry here serves it.
// Scaling of views to the screen, kept as plain data: a text host does not scale anything, so the
// mode and the registered views are only remembered (Mode, Factor, Density, ReferenceSizes).
namespace OnScreenSizeMarkup.Maui;

public enum PageType
{
    Content
}

public enum ScaleFactor
{
    High,
    Higher
}

public static class OnScreenScaling
{
    static readonly Dictionary<VisualElement, ScaleFactor> referenceSizes = new();

    public static PageType Mode { get; private set; }

    public static ScaleFactor Factor { get; private set; }

    public static float Density { get; private set; }

    /// <summary>
    /// The views registered with AddReferenceSize and their scale factors.
    /// </summary>
    public static IReadOnlyDictionary<VisualElement, ScaleFactor> ReferenceSizes => referenceSizes;

    public static void InitializeWithMode(PageType mode, ScaleFactor factor, float density)
    {
        Mode = mode;
        Factor = factor;
        Density = density;
    }

    public static void AddReferenceSize(VisualElement element, ScaleFactor factor) => referenceSizes[element] = factor;
}
