// Stand-in for the SimpleToolkit.Core package, used because no registry here serves it.
// ContentButton: a button whose look is any view (its Content). It is tapped like a Button:
// IButtonController.SendClicked raises Clicked and runs Command with CommandParameter.
using System.Windows.Input;

namespace SimpleToolkit.Core;

public class ContentButton : ContentView, IButtonController
{
    public static readonly BindableProperty CommandProperty =
        BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ContentButton));

    public static readonly BindableProperty CommandParameterProperty =
        BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(ContentButton));

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public object CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }

    public event EventHandler Clicked;

    /// <summary>
    /// Raises Clicked, then runs Command with CommandParameter if it can execute. A disabled button
    /// does nothing.
    /// </summary>
    public void SendClicked()
    {
        if (!IsEnabled)
            return;
        Clicked?.Invoke(this, EventArgs.Empty);
        if (Command?.CanExecute(CommandParameter) == true)
            Command.Execute(CommandParameter);
    }

    public void SendPressed()
    {
    }

    public void SendReleased()
    {
    }
}
