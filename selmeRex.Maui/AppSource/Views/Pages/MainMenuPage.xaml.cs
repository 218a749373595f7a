using AndreasReitberger.Maui;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Messaging;
using selmeRex.Core.Interfaces.Services;
using selmeRex.Core.Interfaces.ViewModels;
using selmeRex.Core.SettingsStorage;
using selmeRex.Core.ViewModels.Parameters;
using selmeRex.Maui.AppSource.Views.Controls;
using SimpleToolkit.SimpleShell.Extensions;
using SimpleToolkit.SimpleShell.Transitions;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

namespace selmeRex.Maui.AppSource.Views.Pages;

/// <summary>
/// Page for main menu.
/// </summary>
public partial class MainMenuPage : BaseContentPage
{
    #region Variables
    bool isMenuHidden = true;
    bool isFirstNavigationTo = true;

    Microsoft.Maui.Thickness defaultMenuButtonBorder = Microsoft.Maui.Thickness.Zero;
    Microsoft.Maui.Thickness defaultAddButtonBorder = Microsoft.Maui.Thickness.Zero;
    Microsoft.Maui.Thickness defaultDeleteButtonBorder = Microsoft.Maui.Thickness.Zero;

    readonly IMainViewModel viewModel;
    private IPopupService popupService;
    #endregion

    #region Constructor
    /// <summary>
    /// Initializes a new instance of the <see cref="MainMenuPage"/> class.
    /// </summary>
    /// <param name="navigationService"> reference to navigation service instance </param>
    /// <param name="mainViewModel"> instance of a class that implements IMainViewModel interface</param>
    public MainMenuPage(INavigationService navigationService, IMainViewModel mainViewModel) : base(navigationService)
    {
        popupService = DependencyService.Get<IPopupService>();

        BindingContext = viewModel = mainViewModel;
        InitializeComponent();

        this.SetTransition(new PlatformSimpleShellTransition() 
        { 
            DestinationPageInFrontOnSwitching = args => true 
        });
    }
    #endregion

    #region Methods

    #region Override methods
    /// <inheritdoc/>
    protected override void OnAppearing()
    {
        base.OnAppearing();

        // If a new address is added then we need to let ViewModel know of it
        if (SettingsApp.App_IsAddNewAddress)
        {
            viewModel.GetLsksCommand.Execute(null);
            BindingContext = viewModel;

            illustrationsCarouselView.SetIndicatorViewCount(illustrationsCarouselView);
            
            SettingsApp.App_IsAddNewAddress = false;

            MauiSettingsGeneric<SettingsApp>.SaveSettings();
        }

        // Check if an address has been deleted
        if (SettingsApp.App_IsDeleting)
        {
            viewModel.DeleteCurrentAddressCommand.Execute(null);

            if (viewModel.Lsks.Count == 0)
            {
                SettingsApp.App_IsDeleting = false;
                MauiSettingsGeneric<SettingsApp>.SaveSettings();

                Application.Current.MainPage = new NavigationPage(new FirstTimeAddAddressPage());
                return;
            }

            BindingContext = viewModel;

            SettingsApp.Address_FlatId = viewModel.CurrentLsk.AddressId;
            illustrationsCarouselView.CurrentLsk = viewModel.CurrentLsk;
            illustrationsCarouselView.SetIndicatorViewCount(illustrationsCarouselView);

            SettingsApp.App_IsDeleting = false;
            MauiSettingsGeneric<SettingsApp>.SaveSettings();
        }
    }

    /// <summary>
    /// Is invoked when the page transitions out.
    /// </summary>
    public async void TransitionOut()
    {
        // Hiding illustrations carousel view.
        await illustrationsCarouselView.Hide();
    }

    /// <inheritdoc/>
    protected override async void OnNavigatedTo(NavigatedToEventArgs args)
    {
        base.OnNavigatedTo(args);

        illustrationsCarouselView.Show();
        if (isFirstNavigationTo)
        {
            await Task.Delay(1000);
            isFirstNavigationTo = false;
        }
    }

    protected override void OnSafeAreaChanged(Microsoft.Maui.Thickness safeArea)
    {

        if (defaultMenuButtonBorder == Microsoft.Maui.Thickness.Zero)
        {
            defaultMenuButtonBorder = menuButtonBorder.Margin;
        }

        if (defaultAddButtonBorder == Microsoft.Maui.Thickness.Zero)
        {
            defaultAddButtonBorder = addButtonBorder.Margin;
        }

        if (defaultDeleteButtonBorder == Microsoft.Maui.Thickness.Zero)
        {
            defaultDeleteButtonBorder = deleteButtonBorder.Margin;
        }
        menuButtonBorder.Margin = new Microsoft.Maui.Thickness(defaultMenuButtonBorder.Left + safeArea.Left, defaultMenuButtonBorder.Top + safeArea.Top, defaultMenuButtonBorder.Right, defaultMenuButtonBorder.Bottom);
        addButtonBorder.Margin = new Microsoft.Maui.Thickness(defaultAddButtonBorder.Left, defaultAddButtonBorder.Top + safeArea.Top, defaultAddButtonBorder.Right + safeArea.Right, defaultAddButtonBorder.Bottom);
        deleteButtonBorder.Margin = new Microsoft.Maui.Thickness(defaultDeleteButtonBorder.Left, defaultDeleteButtonBorder.Top + safeArea.Top + 60, defaultDeleteButtonBorder.Right + safeArea.Right, defaultDeleteButtonBorder.Bottom);

    }

    protected override bool OnBackButtonPressed()
    {
        if (isMenuHidden)
        {
            return base.OnBackButtonPressed();
        }
        appMenu.Hide();
        return true;
    }
    #endregion

    #region Carousel events

    /// <summary>
    /// Method fires when illustrationsCarouselView is closing.
    /// Saves the current Lsk information to settings and opens the Lsk page.
    /// </summary>
    /// <param name="sender"> Carousel </param>
    /// <param name="e"> event args </param>
    private void IllustrationsCarouselViewClosing(object sender, EventArgs e)
    {
        var carousel = sender as IllustrationsCarouselView;

        SettingsApp.Address_CurrentAddress = carousel.CurrentLsk.Address;
        SettingsApp.Address_CurrentCity = carousel.CurrentLsk.Title;
        SettingsApp.Address_CurrentLsk = carousel.CurrentLsk.AddressLsk;
        SettingsApp.Address_CurrentFlsk = carousel.CurrentLsk.AddressId;
        SettingsApp.Address_FlatId = carousel.CurrentLsk.AddressId;
        SettingsApp.Address_UkName = carousel.CurrentLsk.UkName;

        MauiSettingsGeneric<SettingsApp>.SaveSettings();

        navigationService.GoTo(PageType.LskBillsPage, new LskPageParameters(carousel.CurrentLsk.AddressId));
    }

    /// <summary>
    /// Method fires when illustrationsCarouselView starts hiding.
    /// Hides addButtonBorder.
    /// </summary>
    /// <param name="sender"> Carousel </param>
    /// <param name="e"> event args </param>
    private void IllustrationsCarouselViewHiding(object sender, EventArgs e)
    {
        menuButtonBorder.IsVisible = false;
        addButtonBorder.IsVisible = false;
        deleteButtonBorder.IsVisible = false;
    }

    /// <summary>
    /// Method fires when illustrationsCarouselView starts presenting.
    /// Makes addButtonBorder visible if menu is hidden.
    /// </summary>
    /// <param name="sender"> Carousel </param>
    /// <param name="e"> event args </param>
    private void IllustrationsCarouselViewPresenting(object sender, EventArgs e)
    {
        menuButtonBorder.IsVisible = isMenuHidden;
        addButtonBorder.IsVisible = isMenuHidden;
        deleteButtonBorder.IsVisible = isMenuHidden;
    }
    #endregion

    #region Menu events
    /// <summary>
    /// Method fires when menuButton is clicked.
    /// Shows AppMenu.
    /// </summary>
    /// <param name="sender"> Button </param>
    /// <param name="e"> event args </param>
    private void MenuButtonClicked(object sender, EventArgs e)
    {
        isMenuHidden = false;
        appMenu.Show();
    }

    /// <summary>
    /// Method fires when AppMenu has done hiding.
    /// Makes menuButton and addButton visible.
    /// </summary>
    /// <param name="sender"> AppMenu </param>
    /// <param name="e"> event args </param>
    private void AppMenuHidden(object sender, EventArgs e)
    {
        isMenuHidden = true;
        menuButtonBorder.IsVisible = true;
        addButtonBorder.IsVisible = true;
        deleteButtonBorder.IsVisible = true;
    }

    /// <summary>
    /// Method fires when AppMenu starts presenting.
    /// Hides menuButton and addButton borders.
    /// </summary>
    /// <param name="sender"> AppMenu </param>
    /// <param name="e"> event args </param>
    private void AppMenuPresenting(object sender, EventArgs e)
    {
        isMenuHidden = false;
        menuButtonBorder.IsVisible = false;
        addButtonBorder.IsVisible = false;
        deleteButtonBorder.IsVisible = false;
    }

    /// <summary>
    /// Method fires when the user wants to add a new address.
    /// Pushes AddAddressPage modally.
    /// </summary>
    /// <param name="sender"> Button </param>
    /// <param name="e"> event args </param>
    private void AddNewAddressButtonClicked(object sender, EventArgs e)
    {
        SettingsApp.Address_IsFirstTimeAddAddress = false;
        MauiSettingsGeneric<SettingsApp>.SaveSettings();

        Navigation.PushModalAsync(new AddAddressPage());
    }

    /// <summary>
    /// Method fires when user wants to delete current address.
    /// Displaying popup.
    /// </summary>
    /// <param name="sender"> Button </param>
    /// <param name="e"> event args </param>
    private async void DeleteCurrentAddressButtonClicked(object sender, EventArgs e)
    {
        await DisplayPopup();
    }

    /// <summary>
    /// Displaying popup that confirms deleting current address.
    /// </summary>
    public async Task DisplayPopup()
    {
        var popup = new ConfirmPopup(Math.Min(SettingsApp.App_PopupWidth - 60, 400), $"Подтвердите удаление адреса: \r\n{viewModel.CurrentLsk.Address}");

        var result = await this.ShowPopupAsync(popup, CancellationToken.None);

        if (result is bool boolResult)
            if (boolResult)
            {
                SettingsApp.App_IsDeleting = true;
                MauiSettingsGeneric<SettingsApp>.SaveSettings();
                OnAppearing();
            }
    }

    /// <summary>
    /// Method fires when user wants to change his information like name and email.
    /// Popup is displaying.
    /// </summary>
    /// <param name="sender"> Button </param>
    /// <param name="e"> event args </param>
    private async void ChangeUserInformationClicked(object sender, EventArgs e)
    {
        await this.ShowPopupAsync(new UserInformationChangePopup(Math.Min(SettingsApp.App_PopupWidth - 60, 400), [SettingsApp.User_Name, SettingsApp.User_Email]));
        appMenu.FillUserInfo();
    }
    #endregion
    #endregion
}
