using selmeRex.Core.Interfaces.Services;
using selmeRex.Core.Interfaces.ViewModels;

namespace selmeRex.Maui.AppSource.Views.Pages;

/// <summary>
/// Страница "Сведения о счётчике": показывает поля счётчика, переданного в параметрах навигации
/// </summary>
public partial class CounterPage : BaseContentPage
{
    #region Конструктор

    public CounterPage(INavigationService navigationService, ICounterPageViewModel viewModel) :
        base(navigationService)
    {
        BindingContext = viewModel;
        InitializeComponent();
    }

    #endregion

    #region Переопределённые методы (LifeCicle)

    /// <summary>
    /// Регистрация safeArea
    /// </summary>
    protected override void OnSafeAreaChanged(Thickness safeArea)
    {
        appBar.Margin = new Thickness(safeArea.Left, safeArea.Top, safeArea.Right, 0);
        Padding = new Thickness(0, 0, 0, safeArea.Bottom);
    }

    #endregion

    #region Обработчики событий

    /// <summary>
    /// Возврат на предыдущую страницу
    /// </summary>
    private void BackButtonClicked(object sender, EventArgs e)
    {
        navigationService.GoBack();
    }

    #endregion
}
