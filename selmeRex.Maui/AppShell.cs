/*
 * Builds the shell's navigation: a main-menu item, then a tab bar of five account pages, plus two
 * registered routes for pages pushed on top. Each page is resolved from the service provider
 * through a DataTemplate factory only when it is first shown, so every page type must be
 * registered for dependency injection. All routes use PageType enum names, so navigating by those
 * names reaches these pages.
 */
using selmeRex.Core.Interfaces.Services;
using selmeRex.Maui.AppSource.Views.Pages;

namespace selmeRex.Maui;

/// <summary>
/// Оболочка приложения: главное меню, затем страницы лицевого счёта во вкладках
/// </summary>
public class AppShell : Shell
{
    public AppShell(IServiceProvider services)
    {
        Items.Add(new ShellContent
        {
            Title = "Главная",
            Route = nameof(PageType.MainMenuPage),
            ContentTemplate = new DataTemplate(() => services.GetRequiredService<MainMenuPage>())
        });

        var lskTabBar = new TabBar();
        AddTab(lskTabBar, services, PageType.LskBillsPage, typeof(LskBillsPage), "Счета");
        AddTab(lskTabBar, services, PageType.LskCountersPage, typeof(LskCountersPage), "Счётчики");
        AddTab(lskTabBar, services, PageType.PaymentPage, typeof(PaymentPage), "Оплата");
        AddTab(lskTabBar, services, PageType.LskPaysHistoryPage, typeof(LskPaysHistoryPage), "Платежи");
        AddTab(lskTabBar, services, PageType.LskAboutUKPage, typeof(LskAboutUKPage), "Об УК");
        Items.Add(lskTabBar);

        // Registered routes are not part of the visual hierarchy and are reached only by
        // navigating with the route name.
        Routing.RegisterRoute(nameof(PageType.CounterPage), typeof(CounterPage));
        Routing.RegisterRoute(nameof(PageType.TechnicalSupportPage), typeof(TechnicalSupportPage));
    }

    /// <summary>
    /// Uses the non-generic GetRequiredService, which throws if the page type is not registered.
    /// </summary>
    static void AddTab(TabBar tabBar, IServiceProvider services, PageType pageType, Type page, string title)
        => tabBar.Items.Add(new ShellContent
        {
            Title = title,
            Route = pageType.ToString(),
            ContentTemplate = new DataTemplate(() => services.GetRequiredService(page))
        });
}
