// Stand-in for the AiForms.Dialogs package, used because no registry here serves it.
// Loading: a "please wait" overlay. Here it only keeps its state, for a host to show:
// Loading.Instance.IsShowing, Message and Progress (0 to 1).
namespace AiForms.Dialogs;

public class Loading
{
    public static Loading Instance { get; } = new Loading();

    /// <summary>
    /// Whether the overlay is showing: from StartAsync until its action ends or Hide is called.
    /// </summary>
    public bool IsShowing { get; private set; }

    /// <summary>
    /// The text shown on the overlay, set by SetMessage; cleared when a new StartAsync begins.
    /// </summary>
    public string Message { get; private set; }

    /// <summary>
    /// The last progress the action reported.
    /// </summary>
    public double Progress { get; private set; }

    /// <summary>
    /// Shows the overlay, runs the action (which may report progress) and hides the overlay when
    /// the action ends, also when it throws.
    /// </summary>
    public async Task StartAsync(Func<IProgress<double>, Task> action)
    {
        Message = null;
        Progress = 0;
        IsShowing = true;
        try
        {
            await action(new ProgressReporter(this));
        }
        finally
        {
            IsShowing = false;
        }
    }

    public void Hide() => IsShowing = false;

    public void SetMessage(string message) => Message = message;

    sealed class ProgressReporter(Loading loading) : IProgress<double>
    {
        public void Report(double value) => loading.Progress = value;
    }
}
