using selmeRex.Core.Interfaces.Services;
using selmeRex.Core.Interfaces.ViewModels;
using selmeRex.Core.ViewModels.Parameters;
using SimpleToolkit.Core;

namespace selmeRex.Maui.AppSource.Views.Pages;

/// <summary>
/// Базовая страница: хранит сервис навигации, модель представления и передаёт ей параметры навигации
/// </summary>
public class BaseContentPage : ContentPage, IQueryAttributable
{
    /// <summary>
    /// Последние параметры лицевого счёта, переданные при навигации (общие для всех страниц лицевого счёта)
    /// </summary>
    static IParameters lastParameters;

    /// <summary>
    /// Параметры, переданные только этой странице (например, счётчик для страницы "Сведения о счётчике")
    /// </summary>
    IParameters pageParameters;

    protected readonly INavigationService navigationService;
    IParameters appliedParameters;
    bool isFirstParametersApplied;

    public BaseContentPage(INavigationService navigationService)
    {
        this.navigationService = navigationService;
    }

    /// <summary>
    /// Модель представления страницы
    /// </summary>
    public IBasePageViewModel ViewModel => BindingContext as IBasePageViewModel;

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
        ViewModelChanged();
    }

    /// <summary>
    /// Вызывается при смене модели представления
    /// </summary>
    protected virtual void ViewModelChanged() { }

    /// <summary>
    /// Вызывается при изменении безопасной области экрана
    /// </summary>
    protected virtual void OnSafeAreaChanged(Thickness safeArea) { }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        if (query.TryGetValue("Parameters", out var parameters) && parameters is IParameters navigationParameters)
        {
            if (navigationParameters is LskPageParameters)
                lastParameters = navigationParameters;
            else
                pageParameters = navigationParameters;
        }
        ApplyParameters();
    }

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        base.OnNavigatedTo(args);
        ApplyParameters();
        ViewModel?.OnNavigatedTo();
    }

    protected override void OnNavigatedFrom(NavigatedFromEventArgs args)
    {
        base.OnNavigatedFrom(args);
        ViewModel?.OnNavigatedFrom();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        ApplyParameters();
        Window?.SubscribeToSafeAreaChanges(OnSafeAreaChanged);
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        Window?.UnsubscribeFromSafeAreaChanges(OnSafeAreaChanged);
    }

    /// <summary>
    /// Передаёт модели представления параметры, если они ещё не были ей переданы
    /// </summary>
    void ApplyParameters()
    {
        var parameters = pageParameters ?? lastParameters;
        if (parameters is null || ViewModel is not { } viewModel || Equals(appliedParameters, parameters))
            return;

        appliedParameters = parameters;
        viewModel.OnApplyParameters(parameters);
        if (!isFirstParametersApplied)
        {
            isFirstParametersApplied = true;
            viewModel.OnApplyFirstParameters(parameters);
        }
        else
        {
            viewModel.OnApplyOtherParameters(parameters);
        }
    }
}
