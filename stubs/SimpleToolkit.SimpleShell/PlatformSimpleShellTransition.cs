// Stand-in for the SimpleToolkit.SimpleShell package, used because no registry here serves it.
// A page transition as plain data: a text host does not animate, so nothing reads it but a host
// that wants to show it.
namespace SimpleToolkit.SimpleShell.Transitions;

public class PlatformSimpleShellTransition
{
    /// <summary>
    /// Whether the page being navigated to is drawn in front of the one being left when switching
    /// between pages.
    /// </summary>
    public Func<SimpleShellTransitionArgs, bool> DestinationPageInFrontOnSwitching { get; set; }
}

/// <summary>
/// What a transition is asked about.
/// </summary>
public class SimpleShellTransitionArgs
{
}
