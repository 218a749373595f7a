using selmeRex.Core.SettingsStorage;

namespace selmeRex.Maui.AppSource.Views.Pages;

/// <summary>
/// Страница добавления первого адреса: после добавления открывается главное меню
/// </summary>
public class FirstTimeAddAddressPage : AddAddressPage
{
    public FirstTimeAddAddressPage()
    {
        SettingsApp.Address_IsFirstTimeAddAddress = true;
        SettingsApp.SaveSettings();
    }
}
