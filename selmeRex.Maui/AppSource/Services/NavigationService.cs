/*
 * Routes navigation through the app Shell: root pages get absolute routes, other pages are pushed
 * relative to the current one, and optional parameters travel with them.
 */
using selmeRex.Core.Interfaces.Services;
using selmeRex.Core.Interfaces.ViewModels;
using System;
using System.Collections.Generic;

namespace selmeRex.Maui.AppSource.Services
{
    public class NavigationService : INavigationService
    {
        private IList<PageType> rootPages = new List<PageType>()
        {
            PageType.MainMenuPage,
            PageType.LskBillsPage,
            PageType.LskCountersPage,
            PageType.PaymentPage,
            PageType.LskPaysHistoryPage,
            PageType.LskAboutUKPage
        };

        public NavigationService()
        {
        }

        public void GoBack()
        {
            // ".." pops one page from the current stack.
            Shell.Current.GoToAsync("..");
        }

        public async void GoTo(PageType pageType, IParameters? parameters = null)
        {
            await Shell.Current.GoToAsync(GetPageRoute(pageType),
                    true,
                    new Dictionary<string, object>
                    {
                        ["Parameters"] = parameters
                    });
        }

        private string GetPageRoute(PageType pageType)
        {
            // For example, PaymentPage yields "///PaymentPage", while a page outside this list
            // yields just its enum name.
            if (rootPages.Contains(pageType))
            {
                return $"///{pageType}";
            }
            else
            {
                return $"{pageType}";
            }
        }
    }
}
