using selmeRex.Core.Interfaces.Services;
using selmeRex.Core.Interfaces.ViewModels;
using selmeRex.Core.SettingsStorage;

namespace selmeRex.Maui.AppSource.Views.Pages;

/// <summary>
/// Страница "Лицевой счёт - О УК": название обслуживающей организации и сведения о ней
/// </summary>
public partial class LskAboutUKPage : BaseContentPage
{
    #region Константы

    private const string PhoneLabel = "Телефон обсл. организации";
    private const string EmailLabel = "E-mail обсл. организации";
    private const string SiteLabel = "Сайт обсл. организации";

    #endregion

    #region Частные переменные

    private readonly ILskAboutUKPageViewModel viewModel;

    #endregion

    #region Конструктор

    public LskAboutUKPage(INavigationService navigationService, ILskAboutUKPageViewModel viewModel) :
        base(navigationService)
    {
        BindingContext = this.viewModel = viewModel;
        InitializeComponent();
    }

    #endregion

    #region Переопределённые методы (LifeCicle)

    /// <summary>
    /// Регистрация safeArea
    /// </summary>
    protected override void OnSafeAreaChanged(Thickness safeArea)
    {
        // Регистрация свойств страницы исходя из safeArea
        Padding = new Thickness(safeArea.Left, 0, safeArea.Right, safeArea.Bottom);

        // Регистрация свойств элементов исходя из safeArea
        titleLabel.Margin = new Thickness(0, safeArea.Top, 0, 0);
        rootContainer.Margin = new Thickness(safeArea.Left, 0, safeArea.Right, safeArea.Bottom + 70 - 1);
    }

    /// <summary>
    /// Обработка события "OnNavigatedTo": заголовок страницы по текущему адресу
    /// </summary>
    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        base.OnNavigatedTo(args);

        titleLabel.Text = SettingsApp.Address_CurrentAddress;
        subTitleLabel.Text = $"Л/с №{SettingsApp.Address_CurrentLsk}, {SettingsApp.Address_CurrentCity}";
        ukNameLabel.Text = $"{SettingsApp.Address_UkName}";
    }

    #endregion

    #region Обработчики событий

    /// <summary>
    /// Звонок в обслуживающую организацию
    /// </summary>
    private async void PhoneButtonClicked(object sender, EventArgs e)
    {
        var phone = GetInfoValue(PhoneLabel);
        if (string.IsNullOrWhiteSpace(phone))
            return;

        // Номер без пробелов, скобок и дефисов
        var number = new string(phone.Where(c => char.IsDigit(c) || c == '+').ToArray());
        await TryOpenAsync($"tel:{number}");
    }

    /// <summary>
    /// Письмо в обслуживающую организацию
    /// </summary>
    private async void EmailButtonClicked(object sender, EventArgs e)
    {
        var email = GetInfoValue(EmailLabel);
        if (string.IsNullOrWhiteSpace(email))
            return;

        await TryOpenAsync($"mailto:{email.Trim()}");
    }

    /// <summary>
    /// Сайт обслуживающей организации
    /// </summary>
    private async void SiteButtonClicked(object sender, EventArgs e)
    {
        var site = GetInfoValue(SiteLabel)?.Trim();
        if (string.IsNullOrWhiteSpace(site))
            return;

        if (!site.StartsWith("http://", StringComparison.OrdinalIgnoreCase) &&
            !site.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            site = $"http://{site}";

        await TryOpenAsync(site);
    }

    #endregion

    #region Вспомогательные методы

    /// <summary>
    /// Значение строки сведений об УК по её подписи
    /// </summary>
    private string GetInfoValue(string label)
        => viewModel.InfoUK?.FirstOrDefault(x => x.Label == label)?.Value;

    /// <summary>
    /// Открывает ссылку во внешнем приложении; ошибки (нет подходящего приложения) не показываются
    /// </summary>
    private static async Task TryOpenAsync(string uri)
    {
        try
        {
            await Launcher.Default.OpenAsync(uri);
        }
        catch (Exception)
        {
        }
    }

    #endregion
}
