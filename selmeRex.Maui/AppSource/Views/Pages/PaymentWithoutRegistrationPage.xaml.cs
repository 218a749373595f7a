/*
 * Lets a user choose a street, house and flat, enter an amount and pick one of two payment
 * methods. It shows the total with the service fee and then opens a payment link in the system
 * browser. The constructor preselects fast transfer and hides the detail sections. OnAppearing
 * reveals them step by step as the address gets filled in, and loads debt data once a flat is
 * chosen. The two radio-button handlers turn the entered text into Sum, sumToPay and paymentType
 * and ask GetVpay for the fee. The payment button runs the selected handler again before
 * requesting the link, because those fields are set nowhere else.
 */
using selmeRex.Core.Interfaces.Services;
using selmeRex.Core.Models;
using selmeRex.Core.SettingsStorage;
using selmeRex.Maui.AppSource.Views.Controls;
using SimpleToolkit.Core;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace selmeRex.Maui.AppSource.Views.Pages;

public partial class PaymentWithoutRegistrationPage : ContentPage
{
	/// <summary>
	/// Taken from SettingsApp in the constructor; every server call on this page goes through it.
	/// </summary>
	IRestService _rest;

    public ObservableCollection<PayDebtModel> PayDebtModels { get; set; }

    public PaymentLinkModel PaymentLinks { get; set; }
    public string FlatIdForPaymentWOReg { get; set; }

    IPopupService popupService = DependencyService.Get<IPopupService>();

    /// <summary>
    /// Sum holds the cleaned amount as a double for the fee request and the display, and sumToPay
    /// holds the same amount as a decimal that is sent with the payment.
    /// </summary>
    double Sum = new();
    decimal sumToPay = new();
    string paymentType;

    public PaymentWithoutRegistrationPage()
	{
		_rest = SettingsApp.App_RestService;
        InitializeComponent();

		// A method is chosen from the start, and PaymentButtonClicked uses the fast-transfer
		// handler whenever the card button is not checked.
		sbpRadioButton.IsChecked = true;

        streetDropDownControl.IsEnabled = true;
        houseDropDownControl.IsEnabled = true;

        flatDropDownControl.IsEnabled = true;
        infoBorder.IsVisible = false;
        sumBorder.IsVisible = false;
        paymentBorder.IsVisible = false;
        paymentTypeGroup.IsVisible = false;
        sumToPayBorder.IsVisible = false;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // The window is known only once the page is shown.
        Window?.SubscribeToSafeAreaChanges(OnSafeAreaChanged);

        // The checks go down the address from street to flat. With no street chosen, none of the
        // branches match and nothing changes.
        if(streetDropDownControl.CurrentItem != null && houseDropDownControl.CurrentItem == null)
        {
            houseDropDownControl.IsEnabled = true;
            flatDropDownControl.IsEnabled = false;
            infoBorder.IsVisible = false;
            sumBorder.IsVisible = false;
            paymentBorder.IsVisible = false;
        }
        else if (houseDropDownControl.CurrentItem != null && flatDropDownControl.CurrentItem == null)
        {
            flatDropDownControl.IsEnabled = true;
            infoBorder.IsVisible = false;
            sumBorder.IsVisible = false;
            paymentBorder.IsVisible = false;
        }
        else if (flatDropDownControl.CurrentItem != null)
        {
            PayDebtModels = _rest.SetPrepayForPaymentWOReg("10").Result;

            // Takes the first returned entry, so an empty result throws here.
            flskLabel.Text = PayDebtModels.First().Flsk;

            infoBorder.IsVisible = true;
            sumBorder.IsVisible = true;
            paymentBorder.IsVisible = true;
            paymentTypeGroup.IsVisible = true;
            sumToPayBorder.IsVisible = true;
        }
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        Window?.UnsubscribeFromSafeAreaChanges(OnSafeAreaChanged);
    }

    private void OnSafeAreaChanged(Thickness safeArea)
    {
        // The bottom inset is set to 0, so only the left, top and right safe areas pad the page.
        Padding = new Thickness(safeArea.Left, safeArea.Top, safeArea.Right, 0);
    }

    private void OpenPickerEvent(object sender, EventArgs e)
    {
        // Tapping an address button opens its picker by setting IsDisplayPickerControl.
        if (sender is AddressDropDownButton addressButton)
            addressButton.IsDisplayPickerControl = true;
    }

    private void ShowActionPopup(double width, string message, ActionPopupMessageType messageType)
    {
        var popup = new ActionPopup(width, message, messageType);

        popupService.ShowPopup(popup);
    }

    async void CloseButtonClicked(System.Object sender, System.EventArgs e)
    {
        await Navigation.PopModalAsync();
    }

    void emailEntry_TextChanged(System.Object sender, Microsoft.Maui.Controls.TextChangedEventArgs e)
    {
    }

    void SbpRadioButtonChecked(System.Object sender, System.EventArgs e)
    {
        // An empty or non-numeric amount counts as 0 until a sum is entered.
        double.TryParse(sumEntry.Text, out var entered);
        // The entry is parsed with the current culture, rounded to two decimals and made positive.
        // A comma separator is swapped for a dot so the invariant parse below reads it, e.g.
        // -7.456 becomes 7.46 and then "7.46".
        string summa = Math.Abs(Math.Round((decimal)entered, 2)).ToString().Replace(",", ".");
        Sum = Convert.ToDouble(summa, System.Globalization.CultureInfo.InvariantCulture);

        // The handler still recomputes Sum when its button is not checked, but only the checked
        // button's handler sets the fee labels, sumToPay and paymentType.
        if (sbpRadioButton.IsChecked)
        {
            // Method code "1" is fast transfer and "2" is card. The same code is kept in paymentType
            // and sent with the payment.
            VpayModel vpayModel = _rest.GetVpay(Sum.ToString(), "1").Result;
            // The total is the entered amount plus the fee in vpayModel.Summ, which comes with a dot.
            sumToPayLabel.Text = string.Format("Сумма к оплате: {0:c}", Sum + Convert.ToDouble(vpayModel.Summ, System.Globalization.CultureInfo.InvariantCulture));
            // An empty Text means the fee amount is shown. Otherwise the server's text, prefixed
            // with an asterisk, replaces the fee line.
            if (vpayModel.Text == "")
                commissionLabel.Text = string.Format("В том числе вознаграждение за электронный сервис: {0:c}", Convert.ToDecimal(vpayModel.Summ, System.Globalization.CultureInfo.InvariantCulture));
            else
                commissionLabel.Text = string.Format("*{0}", vpayModel.Text);
            sumToPay = Convert.ToDecimal(summa, System.Globalization.CultureInfo.InvariantCulture);
            paymentType = "1";
        }
    }

    void CardRadioButtonChecked(System.Object sender, System.EventArgs e)
    {
        // An empty or non-numeric amount counts as 0 until a sum is entered.
        double.TryParse(sumEntry.Text, out var entered);
        string summa = Math.Abs(Math.Round((decimal)entered, 2)).ToString().Replace(",", ".");
        Sum = Convert.ToDouble(summa, System.Globalization.CultureInfo.InvariantCulture);

        if (cardRadioButton.IsChecked)
        {
            // Works the same as the fast-transfer path, but with method code "2".
            VpayModel vpayModel = _rest.GetVpay(Sum.ToString(), "2").Result;
            sumToPayLabel.Text = string.Format("Сумма к оплате: {0:c}", Sum + Convert.ToDouble(vpayModel.Summ, System.Globalization.CultureInfo.InvariantCulture));
            if (vpayModel.Text == "")
                commissionLabel.Text = string.Format("В том числе вознаграждение за электронный сервис: {0:c}", Convert.ToDecimal(vpayModel.Summ, System.Globalization.CultureInfo.InvariantCulture));
            else
                commissionLabel.Text = string.Format("*{0}", vpayModel.Text);

            sumToPay = Convert.ToDecimal(summa, System.Globalization.CultureInfo.InvariantCulture);
            paymentType = "2";
        }
    }

    async void PaymentButtonClicked(System.Object sender, System.EventArgs e)
    {

        // Checks the address first and the amount second; a payment is requested only when both
        // pass.
        if(streetDropDownControl.CurrentItem == null || houseDropDownControl.CurrentItem == null || flatDropDownControl.CurrentItem == null)
        {
            await Task.Delay(1);
            // The width is the app popup width minus 60, capped at 400, e.g. 500 gives 400 and 300
            // gives 240.
            ShowActionPopup(Math.Min(SettingsApp.App_PopupWidth - 60, 400), "Пожалуйста, введите все необходимые данные!", ActionPopupMessageType.Warning);
        }
        else if(!double.TryParse(sumEntry.Text, out _))
        {
            await Task.Delay(1);
            ShowActionPopup(Math.Min(SettingsApp.App_PopupWidth - 60, 400), "Пожалуйста, введите сумму для оплаты!", ActionPopupMessageType.Warning);
        }
		else
		{
            // sumToPay and paymentType are set only in the radio-button handlers, so the chosen method's
            // handler reads the amount entered now before it is paid.
            if (cardRadioButton.IsChecked)
                CardRadioButtonChecked(cardRadioButton, EventArgs.Empty);
            else
                SbpRadioButtonChecked(sbpRadioButton, EventArgs.Empty);
            // The cleaned decimal amount is sent rather than the raw text, so an entry of -7.456
            // is paid as 7.46.
            PaymentLinks = await _rest.SetMkPayForPaymentWOReg(sumToPay, paymentType);

			// The Uri constructor throws if the returned link is not a valid absolute URI.
			Uri uri = new Uri(PaymentLinks.link);
			await Browser.Default.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
        }  

    }
}
