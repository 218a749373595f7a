/*
 * An ICommand that is always enabled and passes Execute straight to a stored delegate.
 */
using System.Windows.Input;

namespace selmeRex.Core.ViewModels;

/// <summary>
/// Комманда, выполняющая переданное действие (с параметром или без)
/// </summary>
public class RelayCommand : ICommand
{
    private readonly Action<object> execute;

    /// <summary>
    /// Wraps the parameterless action in a lambda that ignores the command parameter.
    /// </summary>
    public RelayCommand(Action execute) : this(_ => execute()) { }

    public RelayCommand(Action<object> execute) => this.execute = execute;

    public event EventHandler CanExecuteChanged;

    public bool CanExecute(object parameter) => true;

    public void Execute(object parameter) => execute(parameter);
}
