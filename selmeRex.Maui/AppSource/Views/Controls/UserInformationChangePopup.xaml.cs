/*
 * Lets the user edit their name and email. The constructor pre-fills the two entries; pressing OK
 * sends each value to the REST service, then re-reads the address list and saves the server's
 * values in app settings. On a failure a message popup is shown and this popup stays open.
 */
using System.Collections.ObjectModel;

using CommunityToolkit.Maui.Views;

using selmeRex.Core.Exceptions;
using selmeRex.Core.Interfaces.Services;
using selmeRex.Core.Models;
using selmeRex.Core.SettingsStorage;

namespace selmeRex.Maui.AppSource.Views.Controls
{
	public partial class UserInformationChangePopup : Popup
	{
		IRestService _rest;

		ObservableCollection<AccountAddressModel> accountAddressModels;
		ApiResultModel resultModels = new ApiResultModel();

		/// <summary>
		/// oldValues needs at least two items: index 0 is the name and index 1 is the email; an
		/// empty string leaves that entry as it is.
		/// </summary>
		public UserInformationChangePopup(double width, string[] oldValues)
		{
			_rest = SettingsApp.App_RestService;
			InitializeComponent();
			rootGrid.WidthRequest = width;
			if (oldValues[0] != "")
			{
				userNameEntry.Text = oldValues[0];
			}
			if (oldValues[1] != "")
			{
				userEmailEntry.Text = oldValues[1];
			}
		}

		async void CloseButtonClicked(object sender, EventArgs e)
		{
			var button = sender as Button;
			// Only the button labelled OK saves; any other button closes the popup without
			// sending.
			if (button.Text == "Ок")
			{
				try
				{
					resultModels = await _rest.SetUserName(userNameEntry.Text);
					if (resultModels.error_code == "0")
					{
						accountAddressModels = new(await _rest.GetAddressesList());
						// The name comes from the first address returned, not from the entry, so
						// settings hold what the server stored.
						SettingsApp.User_Name = accountAddressModels.FirstOrDefault().UserName;
						SettingsApp.SaveSettings();
					}
					// An empty email is cleared only in local settings, with no call to the
					// service.
					if (userEmailEntry.Text == "")
					{
						SettingsApp.User_Email = "";
						SettingsApp.SaveSettings();
					}
					else
					{
						resultModels = await _rest.SetUserEmail(userEmailEntry.Text);
						if (resultModels.error_code == "0")
						{
							accountAddressModels = new(await _rest.GetAddressesList());
							SettingsApp.User_Email = accountAddressModels.FirstOrDefault().UserEmail;
							SettingsApp.SaveSettings();
						}
					}
				}
				// Окно остаётся открытым: данные можно отправить ещё раз
				catch (InternetConnectionException)
				{
					ShowActionPopup("Медленное подключение к Интернету или его отсутствие. Пожалуйста, проверьте подключение к Интернету и повторите попытку.", ActionPopupMessageType.NoInternet);
					return;
				}
				catch (Exception ex)
				{
					ShowActionPopup("Что-то пошло не так. Если проблема не устранена, пожалуйста, свяжитесь со службой поддержки по адресу xxx@xxx с сообщением об ошибке: " + ex.Message, ActionPopupMessageType.Error);
					return;
				}

				// Also reached when error_code is not "0", as long as nothing threw.
				Close();
			}
			else
				Close();
		}

		static void ShowActionPopup(string message, ActionPopupMessageType messageType)
		{
			// For example, a popup width of 500 gives 400, and 300 gives 240.
			var popup = new ActionPopup(Math.Min(SettingsApp.App_PopupWidth - 60, 400), message, messageType);
			DependencyService.Get<IPopupService>().ShowPopup(popup);
		}
	}
}
