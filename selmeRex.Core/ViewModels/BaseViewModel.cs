/*
 * Base class for view models that raise PropertyChanged. Derived property setters call
 * SetProperty, which writes the backing field and sends a notification only when the value really
 * changes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using selmeRex.Core.Interfaces.ViewModels;

namespace selmeRex.Core.ViewModels;

/// <summary>
/// Базовая модель представления с уведомлением об изменении свойств
/// </summary>
public class BaseViewModel : IBaseViewModel
{
    public event PropertyChangedEventHandler PropertyChanged;

    public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
        // If the value equals the current one by the type's default comparer (for example, setting
        // 5 over 5), the method returns false without writing the field or raising an event.
        if (EqualityComparer<T>.Default.Equals(field, value))
            return false;

        field = value;
        // Raised after the assignment, so handlers that read the property see the new value.
        OnPropertyChanged(propertyName);
        return true;
    }
}
