using selmeRex.Core.Exceptions;
using selmeRex.Core.Interfaces.Services;
using selmeRex.Core.Models;
using selmeRex.Core.SettingsStorage;
using selmeRex.Maui.AppSource.Views.Controls;

namespace selmeRex.Maui.AppSource.Views.Pages;

/// <summary>
/// Страница "Техническая поддержка": текст сообщения, необязательные имя и e-mail, отправка на сервер
/// </summary>
public partial class TechnicalSupportPage : BaseContentPage
{
    #region Конструктор

    public TechnicalSupportPage(INavigationService navigationService) :
        base(navigationService)
    {
        InitializeComponent();
    }

    #endregion

    #region Переопределённые методы (LifeCicle)

    /// <summary>
    /// Регистрация safeArea
    /// </summary>
    protected override void OnSafeAreaChanged(Thickness safeArea)
    {
        Padding = new Thickness(safeArea.Left, safeArea.Top, safeArea.Right, safeArea.Bottom);
    }

    #endregion

    #region Обработчики событий

    /// <summary>
    /// Возврат на предыдущую страницу
    /// </summary>
    private void BackButtonClicked(object sender, EventArgs e)
    {
        navigationService.GoBack();
    }

    /// <summary>
    /// Отправка сообщения в техническую поддержку
    /// </summary>
    private async void SendButtonClicked(object sender, EventArgs e)
    {
        var message = messageEditor.Text?.Trim();

        // Пустое сообщение не отправляется
        if (string.IsNullOrWhiteSpace(message))
        {
            ShowActionPopup("Введите текст сообщения!", ActionPopupMessageType.Warning);
            return;
        }

        SetIsSending(true);
        try
        {
            // Пустые имя и e-mail не передаются на сервер
            var result = await SettingsApp.App_RestService.SetMessage(
                message,
                EmptyToNull(nameEntry.Text),
                EmptyToNull(emailEntry.Text));

            if (result?.error_code == "0")
            {
                messageEditor.Text = string.Empty;
                ShowActionPopup("Сообщение отправлено", ActionPopupMessageType.Information);
            }
            else
            {
                ShowActionPopup(string.IsNullOrWhiteSpace(result?.error_msg) ? "Что-то не так!" : result.error_msg, ActionPopupMessageType.Error);
            }
        }
        catch (InternetConnectionException)
        {
            ShowActionPopup("Медленное подключение к Интернету или его отсутствие. Пожалуйста, проверьте подключение к Интернету и повторите попытку.", ActionPopupMessageType.NoInternet);
        }
        catch (Exception ex)
        {
            ShowActionPopup("Что-то пошло не так. Если проблема не устранена, пожалуйста, свяжитесь со службой поддержки по адресу xxx@xxx с сообщением об ошибке: " + ex.Message, ActionPopupMessageType.Error);
        }
        finally
        {
            SetIsSending(false);
        }
    }

    #endregion

    #region Вспомогательные методы

    /// <summary>
    /// Блокирует кнопку отправки и показывает индикатор на время запроса
    /// </summary>
    private void SetIsSending(bool isSending)
    {
        sendButton.IsEnabled = !isSending;
        sendingIndicator.IsVisible = isSending;
        sendingIndicator.IsRunning = isSending;
    }

    /// <summary>
    /// Пустая строка или строка из пробелов заменяется на null
    /// </summary>
    private static string EmptyToNull(string text)
        => string.IsNullOrWhiteSpace(text) ? null : text.Trim();

    /// <summary>
    /// Показ всплывающего окна с сообщением (ширина как в AuthPageViewModel)
    /// </summary>
    private static void ShowActionPopup(string message, ActionPopupMessageType messageType)
    {
        var popup = new ActionPopup(Math.Min(SettingsApp.App_PopupWidth - 60, 400), message, messageType);
        DependencyService.Get<IPopupService>().ShowPopup(popup);
    }

    #endregion
}
