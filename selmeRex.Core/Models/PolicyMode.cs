namespace selmeRex.Core.Models;

/// <summary>
/// Определяет план политики
/// </summary>
public enum PolicyMode
{
    /// <summary>
    /// Отсутствует
    /// </summary>
    None,

    /// <summary>
    /// Политика конфедициальности
    /// </summary>
    PrivacyPolicy,

    /// <summary>
    /// Пользовательское соглашение
    /// </summary>
    ContractOffer
}
