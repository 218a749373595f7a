/*
 * Wraps a delegate that takes T as an ICommand. On every call the untyped parameter is cast to T,
 * so a non-null parameter of another type makes the cast throw.
 */
using System;
using System.Windows.Input;

namespace selmeRex.Core.Particle.Commands;
/// <summary>
/// Runs an action with the command parameter cast to T.
/// </summary>
public class GenericActionCommand<T> : ICommand
{
    private readonly Action<T> _action;
    private readonly Func<T, bool> _isEnabled;

    /// <summary>
    /// Leaves both delegates null, so Execute does nothing and CanExecute returns true.
    /// </summary>
    public GenericActionCommand() { }

    public GenericActionCommand(Action<T> action) => _action = action;

    public GenericActionCommand(Action<T> action, Func<T, bool> isEnabled) : this(action) => _isEnabled = isEnabled;

    public event EventHandler CanExecuteChanged;

    /// <summary>
    /// With no isEnabled predicate, the command always reports itself as enabled.
    /// </summary>
    public bool CanExecute(object parameter) => _isEnabled?.Invoke((T)parameter) ?? true;

    public void Execute(object parameter) => _action?.Invoke((T)parameter);
}
