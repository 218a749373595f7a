/*
 * Shows the payment history for the current account. The constructor makes the view model the
 * binding context, builds the XAML, gives the payment grid to the shared Data holder and collapses
 * its groups. Safe-area changes set padding and margins. Each navigation fills the header labels
 * from the stored app settings.
 */
using static selmeRex.Core.Helpers.Exchange;
namespace selmeRex.Maui.AppSource.Views.Pages;

public partial class LskPaysHistoryPage : 
    BaseContentPage
{
    #region Константы

    private const double PeriodPaysHistoryViewHeight = 130;

    #endregion

    #region Частные переменные

    private readonly Core.Interfaces.ViewModels.ILskPaysHistoryPageViewModel viewModel;
    /// <summary>
    /// Latest insets reported to OnSafeAreaChanged.
    /// </summary>
    private Thickness safeArea;

    #endregion

    #region Конструктор

    public LskPaysHistoryPage(
		Core.Interfaces.Services.INavigationService navigationService,
        Core.Interfaces.ViewModels.ILskPaysHistoryPageViewModel viewModel) : 
		base(navigationService)
	{

        // The binding context is set before the XAML is built, so bindings created during loading
        // resolve against the view model.
        BindingContext = this.viewModel = viewModel;
        InitializeComponent();

        // Привязываем данные датагрида оплат к настройкам 
        Data.PaysHistoryDataGridView = this.paysHistoryGrid;

        // The grid exists only after InitializeComponent, so this call must follow it.
        this.paysHistoryGrid.CollapseAllGroups(true);
    }

	#endregion

	#region Переопределённые методы (LifeCicle)

	/// <summary>
	/// Регистрация safeArea
	/// </summary>
	/// <param name="safeArea"></param>
	protected override void OnSafeAreaChanged(Thickness safeArea)
    {
		this.safeArea = safeArea;

		// Регистрация свойств страницы исходя из safeArea
		Padding = new Thickness(safeArea.Left, 0, safeArea.Right, safeArea.Bottom);

		// Регистрация свойств элементов исходя из safeArea
		this.titleLabel.Margin = new Thickness(0, safeArea.Top, 0, 0);
        // The bottom margin adds 69 to the inset, so a bottom inset of 34 gives a margin of 103.
        this.rootContainer.Margin = new Thickness(safeArea.Left, 0, safeArea.Right, safeArea.Bottom + 70 - 1);
        
    }

	/// <summary>
	/// Обработка события "OnNavigatedTo"
	/// </summary>
	protected override async void OnNavigatedTo(NavigatedToEventArgs args)
	{
		// Обработка базового метода
		base.OnNavigatedTo(args);

        // The labels are filled on each navigation rather than once, so they show whatever the
        // settings hold when the page is shown.
        this.titleLabel.Text = Core.SettingsStorage.SettingsApp.Address_CurrentAddress;
        this.subTitleLabel.Text = $"Л/с №{ Core.SettingsStorage.SettingsApp.Address_CurrentLsk}, { Core.SettingsStorage.SettingsApp.Address_CurrentCity}";
        this.ukNameLabel.Text = $"{Core.SettingsStorage.SettingsApp.Address_UkName}";

        await Task.Delay(50);
    }

	#endregion
}
