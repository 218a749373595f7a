/*
 * Builds the MAUI app. It registers App as the application, then adds the platform connectivity,
 * the REST, Lsk, counters, navigation and popup services, the view models and the pages to the
 * dependency container, and returns the built app. Connectivity, REST, navigation and popups are
 * singletons, one instance for the app's lifetime. The repository, the data services, the view
 * models and the pages are transient, so every resolve builds a new instance with its dependencies
 * injected.
 */
using selmeRex.Core.Interfaces.Repositories;
using selmeRex.Core.Interfaces.Services;
using selmeRex.Core.Interfaces.ViewModels;
using selmeRex.Core.Services;
using selmeRex.Core.ViewModels;
using selmeRex.Maui.AppSource.Repositories;
using selmeRex.Maui.AppSource.Services;
using selmeRex.Maui.AppSource.Views.Pages;

namespace selmeRex.Maui;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder.UseMauiApp<App>();

        // Сервисы
        builder.Services.AddSingleton<IConnectivity>(_ => Connectivity.Current);
        // A singleton: every service and view model that asks for IRestService gets this same
        // instance for as long as the app runs.
        builder.Services.AddSingleton<IRestService, RestService>();
        // Transient, like the Lsk and counters services below: each resolve builds a new instance,
        // so any state one holds lasts only as long as the object that asked for it.
        builder.Services.AddTransient<ILskRepository, LskRepository>();
        builder.Services.AddTransient<ILskService, LskService>();
        builder.Services.AddTransient<ICountersService, CountersService>();
        builder.Services.AddSingleton<INavigationService, NavigationService>();
        builder.Services.AddSingleton<IPopupService, PopupService>();

        // Модели представления
        builder.Services.AddTransient<IMainViewModel, MainViewModel>();
        builder.Services.AddTransient<ILskBillsPageViewModel, LskBillsPageViewModel>();
        builder.Services.AddTransient<ILskCountersPageViewModel, LskCountersPageViewModel>();
        builder.Services.AddTransient<ILskPaysHistoryPageViewModel, LskPaysHistoryPageViewModel>();
        builder.Services.AddTransient<ILskAboutUKPageViewModel, LskAboutUKPageViewModel>();
        builder.Services.AddTransient<ICounterPageViewModel, CounterPageViewModel>();

        // Страницы
        builder.Services.AddTransient<MainMenuPage>();
        builder.Services.AddTransient<LskBillsPage>();
        builder.Services.AddTransient<LskCountersPage>();
        builder.Services.AddTransient<PaymentPage>();
        builder.Services.AddTransient<LskPaysHistoryPage>();
        builder.Services.AddTransient<LskAboutUKPage>();
        builder.Services.AddTransient<CounterPage>();
        builder.Services.AddTransient<TechnicalSupportPage>();
        // The shell is registered too, so it can be resolved from the container with its
        // dependencies injected; being transient, each resolve yields a new shell.
        builder.Services.AddTransient<AppShell>();

        return builder.Build();
    }
}
