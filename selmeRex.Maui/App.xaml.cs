using System.Collections.ObjectModel;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Handlers;
using selmeRex.Core;
using selmeRex.Core.Exceptions;
using selmeRex.Core.Interfaces.Services;
using selmeRex.Core.Models;
using selmeRex.Core.SettingsStorage;
using selmeRex.Maui.AppSource.Services;
using selmeRex.Maui.AppSource.Views.Controls;
using selmeRex.Maui.AppSource.Views.Pages;

namespace selmeRex.Maui;

public partial class App : Application
{
    public IRestService _rest { get; set; }
    public StartPageType startPageType;
    public ExceptionMode exceptionMode;
    public object exception;
    public App(IRestService restService)
    {
        UserAppTheme = AppTheme.Light;

        DependencyService.Register<IPopupService, PopupService>();

        _rest = restService;

        // Load the app settings
        SettingsApp.LoadSettings();
        SettingsApp.App_RestService = _rest;
        SettingsApp.SaveSettings();

        OnScreenSizeMarkup.Maui.Manager.Current.UseNativeScreenResolution = false;

        InitializeComponent();

        EntryHandler.Mapper.AppendToMapping("BorderlessEntry", (handler, view) =>
        {
            if (view is BorderlessEntry)
            {
#if ANDROID
            handler.PlatformView.SetBackgroundColor(Android.Graphics.Color.Transparent);
#endif
            }
        });

        if (SettingsApp.Auth_IsLoggedIn == false)
        {
            startPageType = StartPageType.AuthPage;
        }
        else
            try
            {
                // Checks whether there is an Internet connection
                if (Connectivity.Current.NetworkAccess != NetworkAccess.Internet)
                    throw new InternetConnectionException();
                // Checks whether there is at least one address
                if (new ObservableCollection<AccountAddressModel>(_rest.GetAddressesList().Result).Count() != 0)
                {
                    SettingsApp.Address_IsFirstTimeAddAddress = false;
                    SettingsApp.SaveSettings();

                    startPageType = StartPageType.AppShell;
                }
                else
                    startPageType = StartPageType.FirstTimeAddAddressPage;
            }
            catch (InternetConnectionException)
            {
                exceptionMode = ExceptionMode.InternetConnectionException;
                startPageType = StartPageType.ExceptionPage;
            }
            catch (Exception ex)
            {
                exceptionMode = ExceptionMode.Exception;
                exception = ex;
                startPageType = StartPageType.ExceptionPage;
            }
    }
    protected override void OnHandlerChanged()
    {
        base.OnHandlerChanged();
        switch (startPageType)
        {
            case StartPageType.AppShell:
                MainPage = Handler.MauiContext.Services.GetRequiredService<AppShell>();
                break;
            case StartPageType.FirstTimeAddAddressPage:
                MainPage = new NavigationPage(new FirstTimeAddAddressPage());
                break;
            case StartPageType.AuthPage:
                MainPage = new AuthPage();
                break;
            case StartPageType.ExceptionPage:
                MainPage = new ExceptionPage(exceptionMode, exception);
                break;
        }
    }

    public void Reset()
    {
    }
}
