// Stand-in for the SimpleToolkit.SimpleShell package, used because no registry here serves it.
// SetTransition stores the page's transition in the attached property TransitionProperty.
using SimpleToolkit.SimpleShell.Transitions;

namespace SimpleToolkit.SimpleShell.Extensions;

public static class TransitionExtensions
{
    public static readonly BindableProperty TransitionProperty =
        BindableProperty.CreateAttached("Transition", typeof(PlatformSimpleShellTransition), typeof(TransitionExtensions), null);

    public static void SetTransition(this Page page, PlatformSimpleShellTransition transition) =>
        page.SetValue(TransitionProperty, transition);
}
