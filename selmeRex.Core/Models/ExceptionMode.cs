namespace selmeRex.Core.Models;

/// <summary>
/// Описывает тип исключения
/// </summary>
public enum ExceptionMode
{
    /// <summary>
    /// Защита от ошибок-по умолчанию
    /// </summary>
    Exception,

    /// <summary>
    /// Проблемы с интернетом
    /// </summary>
    InternetConnectionException
}
