using selmeRex.Core.Models;

namespace selmeRex.Core.Interfaces.ViewModels;

/// <summary>
/// Описывает методы модели представления, к которой относятся страница "Сведения о счётчике"
/// </summary>
public interface ICounterPageViewModel : IBasePageViewModel
{
    /// <summary>
    /// Текущий счётчик
    /// </summary>
    CounterModel? CurrentCounter { get; set; }
}
