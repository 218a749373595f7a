namespace selmeRex.Core.Models;

/// <summary>
/// Типы для показа всплывающих окон
/// </summary>
public enum ActionPopupMessageType
{
    /// <summary>
    /// Информация
    /// </summary>
    Information,

    /// <summary>
    /// Внимание (предупреждение)
    /// </summary>
    Warning,

    /// <summary>
    /// Ошибка
    /// </summary>
    Error,

    /// <summary>
    /// Отсутствие интернет соединения
    /// </summary>
    NoInternet
}
