using System.ComponentModel;

namespace selmeRex.Core.Interfaces.ViewModels;

public interface IBaseViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Уведомление об изменениии свойства с именем propertyName
    /// </summary>
    void OnPropertyChanged(string propertyName);
}
