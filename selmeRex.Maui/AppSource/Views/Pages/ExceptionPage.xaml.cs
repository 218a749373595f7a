using selmeRex.Core.Models;
using selmeRex.Maui.AppSource.ViewModels;

namespace selmeRex.Maui.AppSource.Views.Pages;

/// <summary>
/// Страница ошибки: показывается при запуске приложения вместо главной страницы,
/// если нет подключения к Интернету или произошло исключение
/// </summary>
public partial class ExceptionPage : ContentPage
{
    /// <summary>
    /// Создаёт страницу ошибки
    /// </summary>
    /// <param name="exceptionMode">тип ошибки</param>
    /// <param name="exception">исключение (для режима <see cref="ExceptionMode.Exception"/>)</param>
    public ExceptionPage(ExceptionMode exceptionMode, object exception)
    {
        BindingContext = new ExceptionViewModel(exceptionMode, exception);
        InitializeComponent();
    }
}
