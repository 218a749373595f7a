using System.Collections.ObjectModel;

using CommunityToolkit.Maui.Views;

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
			var but = sender as Button;
			if (but.Text == "Ок")
			{
				resultModels = await _rest.SetUserName(userNameEntry.Text);
				if (resultModels.error_code == "0")
				{
					accountAddressModels = new(_rest.GetAddressesList().Result);
					SettingsApp.User_Name = accountAddressModels.FirstOrDefault().UserName;
					SettingsApp.SaveSettings();
				}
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
						accountAddressModels = new(_rest.GetAddressesList().Result);
						SettingsApp.User_Email = accountAddressModels.FirstOrDefault().UserEmail;
						SettingsApp.SaveSettings();
					}
				}

				Close();
			}
			else
				Close();
		}
	}
}
