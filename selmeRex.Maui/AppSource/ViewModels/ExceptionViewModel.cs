/*
 * Turns an ExceptionMode and an error object into the message, icon and flag that an error view
 * binds to. For ExceptionMode.Exception, the error is read as an Exception and its message is
 * appended after a generic support text. For InternetConnectionException, a fixed connection
 * message and a no-internet icon are used. Any other mode leaves the strings null and IsErrorState
 * false.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using selmeRex.Core.Models;

namespace selmeRex.Maui.AppSource.ViewModels
{
    public partial class ExceptionViewModel : ObservableObject
    {
        [ObservableProperty] string errorMessage;
        [ObservableProperty] string errorImage;
        [ObservableProperty] bool isErrorState;

        public ExceptionViewModel(ExceptionMode exceptionMode, object error)
        {
            switch (exceptionMode)
            {
                case ExceptionMode.Exception:
                    {
                        IsErrorState = true;
                        Exception exception = error as Exception;
                        ErrorMessage = "Что-то пошло не так. Если проблема не устранена, пожалуйста, свяжитесь со службой поддержки по адресу xxx@xxx с сообщением об ошибке:" + Environment.NewLine + Environment.NewLine + exception.Message;
                        ErrorImage = "common_icons_icon_error.svg";
                        break;
                    }
                case ExceptionMode.InternetConnectionException:
                    {
                        IsErrorState = true;
                        ErrorMessage = "Медленное подключение к Интернету или его отсутствие." + Environment.NewLine + "Пожалуйста, проверьте подключение к Интернету и повторите попытку.";
                        ErrorImage = "common_icons_icon_nointernet.svg";
                        break;
                    }
                default:
                    break;
            }
        }   
    }
}
