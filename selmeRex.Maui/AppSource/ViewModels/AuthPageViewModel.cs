/*
 * Backs the sign-in and sign-up screen: bound properties hold the entered credentials and which of
 * the two forms is visible, and the commands validate input, call the REST service inside a
 * loading overlay and report every outcome through popups. A successful sign-in stores the
 * returned key in SettingsApp and saves settings. It then fetches the address list to choose
 * between the main shell and a first-address page. A successful sign-up only reports success and
 * switches back to the sign-in form. The REST service is read from SettingsApp once in the
 * constructor, so it must be set before this view model is created.
 */
using AndreasReitberger.Maui;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using selmeRex.Core;
using selmeRex.Core.Exceptions;
using selmeRex.Core.Interfaces.Services;
using selmeRex.Core.Models;
using selmeRex.Core.SettingsStorage;
using selmeRex.Maui.AppSource.Views.Pages;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;

namespace selmeRex.Maui.AppSource.ViewModels
{
    public partial class AuthPageViewModel : ObservableObject
    {
        private IRestService _rest;
        private INavigation Navigation { get; set; }
        /// <summary>
        /// Resolved through DependencyService when the instance is created; ShowActionPopup sends
        /// every message in this class through it.
        /// </summary>
        private IPopupService popupService = DependencyService.Get<IPopupService>();

        /// <summary>
        /// The toolkit generates public properties such as SignInUsername from these fields, and
        /// the commands read those properties rather than the fields.
        /// </summary>
        [ObservableProperty] string signInUsername;
        [ObservableProperty] string signInPassword;
        [ObservableProperty] string signUpUsername;
        [ObservableProperty] string signUpPassword;
        [ObservableProperty] string signUpConfPassword;
        /// <summary>
        /// Only decides whether Auth_IsLoggedIn is set on sign-in; the auth key is stored either
        /// way.
        /// </summary>
        [ObservableProperty] bool isRemember;
        /// <summary>
        /// These two flags switch between the sign-in and sign-up forms; every place that sets one
        /// also sets the other to the opposite value.
        /// </summary>
        [ObservableProperty] bool isSignInVisible;
        [ObservableProperty] bool isSignUpVisible;

        [ObservableProperty] SignResultModel signResult;

        public AuthPageViewModel(INavigation navigation)
        {
            Navigation = navigation;
            _rest = SettingsApp.App_RestService;
            IsSignInVisible = true;
            IsSignUpVisible = false;
        }

        #region Commands
        /// <summary>
        /// The toolkit generates a SignInCommand from this method for the page to bind to.
        /// </summary>
        [RelayCommand]
        [Obsolete]
        public async Task SignIn()
        {
            // Checks run in order and stop at the first failure with a warning popup. The popup
            // width is the configured width minus 60, capped at 400: 500 gives 400, and 380 gives
            // 320.
            if (SignInUsername == null || SignInPassword == null)
            {
                ShowActionPopup(Math.Min(SettingsApp.App_PopupWidth - 60, 400), "Введите логин и пароль!", ActionPopupMessageType.Warning);
                return;
            }
            // Only digits count toward the login length, so formatting is ignored: "+7 (900)
            // 123-45-67" strips to 79001234567, which is 11 digits and passes.
            if (Regex.Replace(SignInUsername, "[^0-9]", "").Length < 11)
            {
                ShowActionPopup(Math.Min(SettingsApp.App_PopupWidth - 60, 400), "Логин должен состоять минимум из 11 символов", ActionPopupMessageType.Warning);
                return;
            }
            if (SignInPassword.Length < 6)
            {
                ShowActionPopup(Math.Min(SettingsApp.App_PopupWidth - 60, 400), "Пароль должен состоять минимум из 6 символов", ActionPopupMessageType.Warning);
                return;
            }

            

            // The request runs inside the loading overlay, and the short delay yields once before
            // the request starts.
            await AiForms.Dialogs.Loading.Instance.StartAsync(async progress => 
            {
                await Task.Delay(10);
                try
                {
                    // The login is sent as digits only, the same form the length check measured.
                    SignResult = await _rest.SignIn(Regex.Replace(SignInUsername, "[^0-9]", ""), SignInPassword);
                    // A Code of "-1" means the credentials were rejected, and a null Code is
                    // treated as a generic failure; both hide the overlay before showing the
                    // error.
                    if (SignResult.Code == "-1")
                    {
                        AiForms.Dialogs.Loading.Instance.Hide();
                        ShowActionPopup(Math.Min(SettingsApp.App_PopupWidth - 60, 400), "Неверный логин или пароль!", ActionPopupMessageType.Error);
                        return;
                    }
                    if (SignResult.Code == null)
                    {
                        AiForms.Dialogs.Loading.Instance.Hide();
                        ShowActionPopup(Math.Min(SettingsApp.App_PopupWidth - 60, 400), "Что-то не так!", ActionPopupMessageType.Error);
                        return;
                    }

                    if (IsRemember)
                    {
                        SettingsApp.Auth_IsLoggedIn = true;
                    }
                    // The returned Key becomes the stored auth id and is persisted before the
                    // address list is requested.
                    SettingsApp.Auth_AuthId = SignResult.Key;
                    MauiSettingsGeneric<SettingsApp>.SaveSettings();

                    // With at least one address, the first one supplies the stored user name and
                    // email, and the AppShell from the service container becomes the main page.
                    // With none, the first-time flag is saved and a page for adding the first
                    // address is shown.
                    ObservableCollection<AccountAddressModel> accounts = new ObservableCollection<AccountAddressModel>(_rest.GetAddressesList().Result);
                    if (accounts.Count != 0)
                    {
                        SettingsApp.User_Name = accounts.FirstOrDefault().UserName;
                        SettingsApp.User_Email = accounts.FirstOrDefault().UserEmail;
                        MauiSettingsGeneric<SettingsApp>.SaveSettings();

                        Application.Current.MainPage = Application.Current.Handler.MauiContext.Services.GetRequiredService<AppShell>();
                    }
                    else
                    {
                        SettingsApp.Address_IsFirstTimeAddAddress = true;
                        MauiSettingsGeneric<SettingsApp>.SaveSettings();
                        Application.Current.MainPage = new NavigationPage(new FirstTimeAddAddressPage());
                    }
                }
                catch (InternetConnectionException)
                {
                    AiForms.Dialogs.Loading.Instance.Hide();
                    ShowActionPopup(Math.Min(SettingsApp.App_PopupWidth - 60, 400), "Медленное подключение к Интернету или его отсутствие. Пожалуйста, проверьте подключение к Интернету и повторите попытку.", ActionPopupMessageType.NoInternet);
                }
                catch (Exception ex)
                {
                    AiForms.Dialogs.Loading.Instance.Hide();
                    ShowActionPopup(Math.Min(SettingsApp.App_PopupWidth - 60, 400), "Что-то пошло не так. Если проблема не устранена, пожалуйста, свяжитесь со службой поддержки по адресу xxx@xxx с сообщением об ошибке: " + ex.Message, ActionPopupMessageType.Error);
                }
            });
        }

        /// <summary>
        /// Uses the same validation as SignIn, plus a check that the confirmation field matches the
        /// password.
        /// </summary>
        [RelayCommand]
        [Obsolete]
        public async Task SignUp()
        {
            if (SignUpUsername == null || SignUpPassword == null)
            {
                ShowActionPopup(Math.Min(SettingsApp.App_PopupWidth - 60, 400), "Введите логин и пароль!", ActionPopupMessageType.Warning);
                return;
            }
            if (Regex.Replace(SignUpUsername, "[^0-9]", "").Length < 11)
            {
                ShowActionPopup(Math.Min(SettingsApp.App_PopupWidth - 60, 400), "Логин должен состоять минимум из 11 символов", ActionPopupMessageType.Warning);
                return;
            }
            if (SignUpPassword.Length < 6)
            {
                ShowActionPopup(Math.Min(SettingsApp.App_PopupWidth - 60, 400), "Пароль должен состоять минимум из 6 символов", ActionPopupMessageType.Warning);
                return;
            }
            if (SignUpPassword != SignUpConfPassword)
            {
                ShowActionPopup(Math.Min(SettingsApp.App_PopupWidth - 60, 400), "Введите тот же пароль!", ActionPopupMessageType.Warning);
                return;
            }

            await AiForms.Dialogs.Loading.Instance.StartAsync(async progress =>
            {
                await Task.Delay(10);
                try
                {
                    SignResult = await _rest.SignUp(Regex.Replace(SignUpUsername, "[^0-9]", ""), SignUpPassword);
                    // Here "-1" reports that the user already exists; a null Code again means a
                    // generic failure.
                    if (SignResult.Code == "-1")
                    {
                        ShowActionPopup(Math.Min(SettingsApp.App_PopupWidth - 60, 400), "Пользователь с таким логином и паролем уже существует!", ActionPopupMessageType.Error);
                        return;
                    }
                    if (SignResult.Code == null)
                    {
                        ShowActionPopup(Math.Min(SettingsApp.App_PopupWidth - 60, 400), "Что-то не так!", ActionPopupMessageType.Error);
                        return;
                    }
                    // On success nothing is written to settings; the view simply switches back to
                    // the sign-in form.
                    ShowActionPopup(Math.Min(SettingsApp.App_PopupWidth - 60, 400), "Пользователь зарегистрирован", ActionPopupMessageType.Information);
                    IsSignInVisible = true;
                    IsSignUpVisible = false;
                }
                catch (InternetConnectionException)
                {
                    AiForms.Dialogs.Loading.Instance.Hide();
                    ShowActionPopup(Math.Min(SettingsApp.App_PopupWidth - 60, 400), "Медленное подключение к Интернету или его отсутствие. Пожалуйста, проверьте подключение к Интернету и повторите попытку.", ActionPopupMessageType.NoInternet);
                }
                catch (Exception ex)
                {
                    AiForms.Dialogs.Loading.Instance.Hide();
                    ShowActionPopup(Math.Min(SettingsApp.App_PopupWidth - 60, 400), "Что-то пошло не так. Если проблема не устранена, пожалуйста, свяжитесь со службой поддержки по адресу xxx@xxx с сообщением об ошибке: " + ex.Message, ActionPopupMessageType.Error);
                }
            });   
        }

        [RelayCommand]
        public async Task ShowSignIn()
        {
            // Both toggle commands wait half a second before swapping which form is visible.
            await Task.Delay(500);
            IsSignInVisible = true;
            IsSignUpVisible = false;
        }

        [RelayCommand]
        public async Task ShowSignUp()
        {
            await Task.Delay(500);
            IsSignInVisible = false;
            IsSignUpVisible = true;
        }

        [RelayCommand]
        public async Task ShowPolicyPage(object obj)
        {
            // The command parameter must be a PolicyMode; the cast throws otherwise.
            await Navigation.PushModalAsync(new PolicyPage((PolicyMode)obj)); 
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Builds an ActionPopup from the width, text and message type and hands it to the popup
        /// service.
        /// </summary>
        void ShowActionPopup(double width, string message, ActionPopupMessageType messageType)
        {
            var popup = new Views.Controls.ActionPopup(width, message, messageType);
            popupService.ShowPopup(popup);
        }
        #endregion
    }
}
