namespace selmeRex.Core.Interfaces.ViewModels;

/// <summary>
/// Описывает методы базовой модели представления, к которой относятся все страницы
/// </summary>
public interface IBasePageViewModel : IBaseViewModel
{
    /// <summary>
    /// Обработчик перехода на новую страницу
    /// </summary>
    void OnNavigatedTo();

    /// <summary>
    /// Обработчик закрытия/перехода со страницы
    /// </summary>
    void OnNavigatedFrom();

    /// <summary>
    /// Установить параметры для текущей страницы (вызывается всегда)
    /// </summary>
    /// <param name="parameters">передаваемые параметры</param>
    void OnApplyParameters(IParameters parameters);

    /// <summary>
    /// Установить параметры для текущей страницы (вызывается при первой загрузке)
    /// </summary>
    /// <param name="parameters">передаваемые параметры</param>
    void OnApplyFirstParameters(IParameters parameters);

    /// <summary>
    /// Установить параметры для текущей страницы (вызывается после OnApplyFirstParameters(), т.е. при повторных загрузках)
    /// </summary>
    /// <param name="parameters">передаваемые параметры</param>
    void OnApplyOtherParameters(IParameters parameters);
}
