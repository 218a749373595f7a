/*
 * Shows a toolkit popup over the app's main page, and throws NullReferenceException when there is
 * no application or main page.
 */
using CommunityToolkit.Maui.Views;
using selmeRex.Core.Interfaces.Services;
using System;

namespace selmeRex.Maui.AppSource.Services
{
    public class PopupService : IPopupService
    {
        public void ShowPopup(Popup popup)
        {
            var page = Application.Current?.MainPage ?? throw new NullReferenceException();
            page.ShowPopup(popup);
        }
    }
}
