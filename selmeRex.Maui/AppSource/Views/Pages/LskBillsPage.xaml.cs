/*
 * Shows the bills page of the current account. It hands its debt and charge grids to
 * Exchange.Data, fills the header from the stored address settings on each navigation, and selects
 * a tab once after the view model arrives. Tab selection is a message round trip. SwitcherInit
 * sends a RefreshLskCounsRequestMessage carrying TabHost's index. The handler registered in the
 * constructor replies with a command that sets Switcher to that index, and the message then runs
 * that command.
 */
using CommunityToolkit.Mvvm.Messaging;
using selmeRex.Core.Helpers;
using selmeRex.Core.Interfaces.Services;
using selmeRex.Core.Interfaces.ViewModels;
using selmeRex.Core.Models;
using selmeRex.Maui.AppSource.Views.Messages;

namespace selmeRex.Maui.AppSource.Views.Pages;

public partial class LskBillsPage : BaseContentPage
{
    public LskBillsPage(INavigationService navigationService, ILskBillsPageViewModel viewModel) : base(navigationService)
    {
        // InitializeComponent runs first so that debtsGrid and countsGrid exist before they are
        // handed on below.
        InitializeComponent();
        BindingContext = viewModel;

        // Привязываем датагриды долгов и начислений, которые сворачивает модель представления
        Exchange.Data.DebtsDataGridView = debtsGrid;
        Exchange.Data.CountsDataGridView = countsGrid;

        // Страница отвечает на свой запрос из SwitcherInit один раз
        WeakReferenceMessenger.Default.Register<LskBillsPage, RefreshLskCounsRequestMessage>(this, (page, message) =>
        {
            // Unregistering before replying makes the page answer only the first request, and
            // later sends find no recipient. The lambda uses its page argument rather than
            // capturing this, so the registration keeps no strong reference to the page.
            WeakReferenceMessenger.Default.Unregister<RefreshLskCounsRequestMessage>(page);
            message.Reply(new Command(() => page.Switcher.SelectedIndex = message.SelectedIndex));
        });
    }

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        base.OnNavigatedTo(args);

        titleLabel.Text = Core.SettingsStorage.SettingsApp.Address_CurrentAddress;
        subTitleLabel.Text = $"Л/с №{Core.SettingsStorage.SettingsApp.Address_CurrentLsk}, {Core.SettingsStorage.SettingsApp.Address_CurrentCity}";
        ukNameLabel.Text = $"{Core.SettingsStorage.SettingsApp.Address_UkName}";
    }

    #region Events
    bool tabsInit = false;

	protected override void ViewModelChanged()
	{
		if (ViewModel is ILskBillsPageViewModel vm)
		{
			vm.PropertyChanged += OnViewModelPropertyChanged;
        }
        // Assigning BindingContext in the constructor lands here before the message handler is
        // registered. SwitcherInit's awaited delay lets the constructor finish registering first,
        // and tabsInit keeps later context changes from running it again.
        if (!tabsInit)
        {
            SwitcherInit();
            tabsInit = true;
        }
	}
	#endregion


    private void OnViewModelPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
	{

	}
    private void MenuButtonClicked(object sender, EventArgs e) => menuButtonBorder.Shadow = new Shadow()
    {
        Offset = new Point(-6, 6),
        Opacity = 0.8f,
        Radius = 6,
        Brush = Color.FromArgb("#3C000000"),
    };
    private async void SwitcherInit()
    {
        await Task.Delay(170);
        // Execute runs the command from the reply, so Switcher ends on the index TabHost had when
        // the message was sent; for example, index 2 gives Switcher.SelectedIndex = 2.
        WeakReferenceMessenger.Default.Send(new RefreshLskCounsRequestMessage(TabHost.SelectedIndex))?
        .Execute(null);
    }

    private DataTemplate LoadDataTemplate()
    {
        return new DataTemplate(() =>
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty,
                new Binding("GroupText", converter: FindConverter("PeriodCodeConverter")));
            // "." binds the header's whole binding context, so the font-size converter sees the
            // entire group, not just GroupText.
            label.SetBinding(Label.FontSizeProperty,
                new Binding(".", converter: FindConverter("GroupHeaderFontSizeConverter")));
            return label;
        });
    }

    /// <summary>
    /// Page resources win over application resources with the same key. Returns null when neither
    /// holds an IValueConverter, and the binding then passes the raw value.
    /// </summary>
    private IValueConverter? FindConverter(string key)
    {
        if (Resources.TryGetValue(key, out var value) && value is IValueConverter pageConverter)
            return pageConverter;

        if (Application.Current != null
            && Application.Current.Resources.TryGetValue(key, out var appValue)
            && appValue is IValueConverter appConverter)
            return appConverter;

        return null;
    }
}
