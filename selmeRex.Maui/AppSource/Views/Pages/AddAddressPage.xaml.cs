using CommunityToolkit.Maui.Views;
using Microsoft.Extensions.DependencyInjection;
using selmeRex.Core;
using selmeRex.Core.Exceptions;
using selmeRex.Core.Interfaces.Services;
using selmeRex.Core.Models;
using selmeRex.Core.SettingsStorage;
using selmeRex.Maui.AppSource.Views.Controls;
using SimpleToolkit.Core;
using System.Collections.ObjectModel;

namespace selmeRex.Maui.AppSource.Views.Pages;

public partial class AddAddressPage : ContentPage
{
    /// <summary>
    /// Экземпляр класса <see cref=" IPopupService" />, предоставляющий механизм для запуска <see cref="Popup" /> в любом форматфакторе, работающем с .NET MAUI.
    /// </summary>

    private IPopupService popupService = DependencyService.Get<IPopupService>();

    /// <summary>
    /// Экземпляр класса <see cref="ApiResultModel" />, содержащий модели, полученные при запросах
    /// </summary>

    ApiResultModel resultModels = new ApiResultModel();
    readonly IRestService _rest;
        /// <summary>
	    /// Конструктор класса AddAddressPage
	    /// </summary>
	    public AddAddressPage()
        {
            _rest = SettingsApp.App_RestService;
            InitializeComponent();
            streetDropDownControl.IsEnabled = true;
            houseDropDownControl.IsEnabled = true;
            flatDropDownControl.IsEnabled = true;
            passwordEntry.IsEnabled = true;

    }
        /// <summary>
        /// Обрабатывает событие перехода на страницу
        /// </summary>
	    protected override void OnAppearing()
        {
            base.OnAppearing();
            // Padding follows the safe area on the left, top and right; the bottom inset is always
            // dropped. The window is known only once the page is shown.
            Window?.SubscribeToSafeAreaChanges(OnSafeAreaChanged);
            // Street chosen but no house: the house picker opens, while the flat picker and
            // password stay locked.
            if(streetDropDownControl.CurrentItem != null && houseDropDownControl.CurrentItem == null)
            {
                houseDropDownControl.IsEnabled = true;
                flatDropDownControl.IsEnabled = false;
                passwordEntry.IsEnabled = false;
            }
            else if (houseDropDownControl.CurrentItem != null && flatDropDownControl.CurrentItem == null)
            {
                flatDropDownControl.IsEnabled = true;
                passwordEntry.IsEnabled = false;
            }
            else
            {
                // Any other state enables the password, including the one where nothing has been
                // chosen yet.
                passwordEntry.IsEnabled= true;
            }
    }

        /// <summary>
        /// Обрабатывает событие ухода со страницы
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Window?.UnsubscribeFromSafeAreaChanges(OnSafeAreaChanged);
        }

        /// <summary>
        /// Обрабатывает событие изменения ограничивающей рамки безопасной области экрана
        /// </summary>
        /// <param name="safeArea"> Thickness, обозначающий стандартный размер границ экрана </param>
	    private void OnSafeAreaChanged(Thickness safeArea) => Padding = new Thickness(safeArea.Left, safeArea.Top, safeArea.Right, 0);

        /// <summary>
        /// Обрабатывает событие открытия окна подбора из списка
        /// </summary>
        private void OpenPickerEvent(object? sender, EventArgs e)
        {
            // Senders other than an AddressDropDownButton are ignored.
            if (sender is AddressDropDownButton addressButton) addressButton.IsDisplayPickerControl= true;

        }

        /// <summary>
        /// Обрабатывает событие нажатия на кнопку добавления адреса
        /// </summary>
        private async void AddAddressClicked(object? sender, EventArgs e)
        {
            // All three selections are checked before the password, so a missing selection is
            // reported even when the password is also empty.
            if (streetDropDownControl.CurrentItem == null || houseDropDownControl.CurrentItem == null || flatDropDownControl.CurrentItem == null)
            {
                await Task.Delay(1);
                // The popup width is 60 less than App_PopupWidth, capped at 400. For example, 360
                // gives 300, and 520 gives 400.
                ShowActionPopup(Math.Min(SettingsApp.App_PopupWidth - 60, 400),
                                           "Пожалуйста, введите все необходимые данные!",
                                           ActionPopupMessageType.Error);
            }
            else if (string.IsNullOrEmpty(passwordEntry.Text))
            {
                await Task.Delay(1);
                ShowActionPopup(Math.Min(SettingsApp.App_PopupWidth - 60, 400),
                                           "Пожалуйста, введите пароль!",
                                           ActionPopupMessageType.Error);
            }
            else
            {
                    try
                    {
                        // The call is awaited, so this handler goes on when the server answers
                        // without holding the UI thread. Failures surface as exceptions and land
                        // in the catch blocks below.
                        resultModels = await _rest.AddAddress(passwordEntry.Text);
                        // Only error_code "1" counts as a wrong password; any other value goes on
                        // to save the address.
                        if (resultModels.error_code == "1")
                        {
                            await Task.Delay(1);
                            ShowActionPopup(Math.Min(SettingsApp.App_PopupWidth - 60, 400),
                                                        "Неверный пароль!",
                                                        ActionPopupMessageType.Warning);
                            // Returning here saves nothing and keeps the page open, so the user
                            // can correct the password and try again.
                            return;
                        }
                        else
                        {
                            if (SettingsApp.Address_IsFirstTimeAddAddress) //Если первый раз добавляем адрес
                            {
                                var addresses = new ObservableCollection<AccountAddressModel>(await _rest.GetAddressesList());
                                // First throws if no returned address matches Address_FlatId. The
                                // general catch below turns that into the support message.
                                SettingsApp.Address_CurrentAddress = (addresses.Where(x => x.V == SettingsApp.Address_FlatId).First()).Address;
                                SettingsApp.Address_CurrentCity = (addresses.Where(x => x.V == SettingsApp.Address_FlatId).First()).City;
                                SettingsApp.Address_CurrentFlsk = (addresses.Where(x => x.V == SettingsApp.Address_FlatId).First()).Flsk;
                                // Only the flat id is kept; the street and house ids are cleared
                                // once the current address is stored.
                                SettingsApp.Address_StreetId = "";
                                SettingsApp.Address_HouseId = "";
                                SettingsApp.App_IsAddNewAddress = true;
                                SettingsApp.SaveSettings();
                                // For the first address, the main shell from the service container
                                // replaces the whole root page instead of closing this modal.
                                Application.Current!.MainPage = Application.Current!.Handler.MauiContext!.Services.GetRequiredService<AppShell>();
                            }
                            else
                            {
                                // For later addresses only the Flsk is updated; the current
                                // address and city keep their earlier values.
                                SettingsApp.Address_CurrentFlsk = (new ObservableCollection<AccountAddressModel>(await _rest.GetAddressesList()).Where(x => x.V == SettingsApp.Address_FlatId).First()).Flsk;
                                SettingsApp.App_IsAddNewAddress = true;
                                SettingsApp.SaveSettings();
                                // Закрытие страницы добавления адреса
                                await Navigation.PopModalAsync();
                            }
                        }
                    }
                    catch (InternetConnectionException)
                    {
                        // The loading overlay is hidden before the error popup so the popup stays
                        // visible.
                        AiForms.Dialogs.Loading.Instance.Hide();
                        ShowActionPopup(Math.Min(SettingsApp.App_PopupWidth - 60, 400),
                                                    "Медленное подключение к Интернету или его отсутствие. Пожалуйста, проверьте подключение к Интернету и повторите попытку.",
                                                    ActionPopupMessageType.NoInternet);
                    }
                    catch (Exception ex)
                    {
                        AiForms.Dialogs.Loading.Instance.Hide();
                        ShowActionPopup(Math.Min(SettingsApp.App_PopupWidth - 60, 400),
                                                    "Что-то пошло не так. Если проблема не устранена, пожалуйста, свяжитесь со службой поддержки по адресу xxx@xxx с сообщением об ошибке: " + ex.Message.ToString(),
                                                    ActionPopupMessageType.Warning);
                    }
            }
        }

        /// <summary>
        /// Обрабатывает событие нажатия на кнопку закрытия модального окна
        /// </summary>
        private async void CloseButtonClicked(object? sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        /// <summary>
        /// Метод, создающий и запускающий всплывающее окно с предоставленными в качестве параметров размером и сообщением
        /// </summary>
        /// <param name="width"> Ширина окна </param>
        /// <param name="message"> Строка, отображающееся в текстовом поле пользователю </param>
        private void ShowActionPopup(double width, string message, ActionPopupMessageType messageType)
        {
            var actionPopup = new ActionPopup(width, message, messageType);
            popupService.ShowPopup(actionPopup);
        }

        /// <summary>
        /// Обрабатывает событие нажатия на ссылку
        /// </summary>
        private async void PaymentWithoutRegistrationTapped(object? sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new PaymentWithoutRegistrationPage());
        }
    }
