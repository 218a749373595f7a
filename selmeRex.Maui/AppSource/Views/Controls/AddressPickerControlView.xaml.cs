/*
 * A popup page lets the user search for and pick one address at the street, house or flat level.
 * The constructor loads the view model's data for the given AddressType and binds the page to it,
 * so the search entry and suggestion list work on that data. Tapping a suggestion writes its id to
 * the app settings under the key for that level, saves, and closes the popup with the chosen
 * address; the back button closes it with null. List scrolling deepens a shadow, and the footer
 * follows the window's safe area while the page is shown.
 */
using SettingsStorage = selmeRex.Core.SettingsStorage;
using System;
using System.Threading;
using MauiPopup;
using MauiPopup.Views;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using selmeRex.Core;
using selmeRex.Core.Models;
using selmeRex.Maui.AppSource.ViewModels;
using SimpleToolkit.Core;

namespace selmeRex.Maui.AppSource.Views.Controls;

public partial class AddressPickerControlView : BasePopupPage
{
    /// <summary>
    /// Created once in the constructor and shared by all search handlers.
    /// </summary>
    private GetAddressViewModel viewModel;
    /// <summary>
    /// Read again on each tap to choose which setting key gets the id; changing it after
    /// construction does not reload the data.
    /// </summary>
    public AddressType AddressType { get; set; }

    public AddressPickerControlView(AddressType addressType)
    {
        // Must run first, because the next steps use named XAML elements such as darkShadow.
        this.InitializeComponent();

        // initialize shadow
        UpdateShadowOffset(0);

        AddressType = addressType;

        // initialize viewmodel
        viewModel = new GetAddressViewModel();
        // Depends on AddressType being set just above.
        viewModel.GetDataByType(AddressType);
        this.BindingContext = viewModel;
    }

    // safe area followed while shown: the window is unknown in the constructor, and a closed popup stays unreferenced
    protected override void OnAppearing()
    {
        base.OnAppearing();
        Window?.SubscribeToSafeAreaChanges(OnSafeAreaChanged);
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        Window?.UnsubscribeFromSafeAreaChanges(OnSafeAreaChanged);
    }

    /// <summary>
    /// With a HeightRequest of 20, scrollY 0 gives 0.1, scrollY 18 gives 0.55, and scrollY 36 or
    /// more gives 1.
    /// </summary>
    void UpdateShadowOffset(double scrollY)
    {
        // convert scroll position to an offset capped at 1.0
        darkShadow.Offset = (float)Math.Min(0.1 + scrollY / (darkShadow.HeightRequest * 2), 1);
    }

    /// <summary>
    /// The bottom inset goes into the footer instead, so an inset of 34 gives a footer height of
    /// 114.
    /// </summary>
    void OnSafeAreaChanged(Thickness safeArea) // updates safe area
    {
        // bottom padding stays 0
        Padding = new Thickness(safeArea.Left, safeArea.Top, safeArea.Right, 0);

        // updated height request only
        footerRectangle.HeightRequest = 80 + safeArea.Bottom;
    }

    async void MenuBackButtonClicked(object sender, EventArgs e)
    {
        // A null result tells the caller that nothing was picked.
        await PopupAction.ClosePopup(null);
    }

    void ResetSearchContentButtonClicked(object sender, EventArgs e)
    {
        viewModel.SearchTerm = "";
        viewModel.ResetSearches();

        searchEntry.Unfocus();
    }

    void SearchEntryUnfocused(object sender, FocusEventArgs e)
    {
        searchEntry.HideSoftInputAsync(CancellationToken.None);
    }

    void SuggestionTapped(object sender, TappedEventArgs e)
    {
        AddressModel selectedAddress = e.Parameter as AddressModel;

        switch (AddressType)
        {
            case AddressType.Street:
                SettingsStorage.SettingsApp.Address_StreetId = selectedAddress.id.ToString();
                break;
            case AddressType.House:
                SettingsStorage.SettingsApp.Address_HouseId = selectedAddress.id.ToString();
                break;
            case AddressType.Flat:
                SettingsStorage.SettingsApp.Address_FlatId = selectedAddress.id.ToString();
                // A flat id is stored under two keys.
                SettingsStorage.SettingsApp.Address_FlatIdForPaymentWOReg = selectedAddress.id.ToString();
                break;
            default:
                break;
        }

        // Runs after the switch, so settings are saved for every type, including ones the switch
        // does not handle.
        SettingsStorage.SettingsApp.SaveSettings();
        searchEntry.Unfocus();
        // Hands the chosen address back to whoever opened the popup.
        PopupAction.ClosePopup(selectedAddress);
    }

    void SearchEntryCompleted(object sender, EventArgs e)
    {
        viewModel.UpdateSearchSuggestions(); // updates search suggestions
    }

    void SearchEntryTextChanged(object sender, TextChangedEventArgs e)
    {
        var hasSearchText = !string.IsNullOrEmpty(e.NewTextValue);

        // Assigns only on a change, so a keystroke that keeps the text non-empty does not touch
        // the border.
        if (resetSearchButtonBorder.IsVisible != hasSearchText)
        {
            resetSearchButtonBorder.IsVisible = hasSearchText;
        }
    }

    void FilterTapped(object sender, TappedEventArgs e)
    {
        searchEntry.Focus();
    }

    void CollectionViewScrolled(object sender, ScrolledEventArgs e)
    {
        UpdateShadowOffset(e.ScrollY);
    }
}
