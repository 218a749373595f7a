namespace selmeRex.Core.Models;

/// <summary>
/// Описывает тип адреса
/// </summary>
public enum AddressType
{
    /// <summary>
    /// Улица
    /// </summary>
    Street,

    /// <summary>
    /// Дом
    /// </summary>
    House,

    /// <summary>
    /// Квартира
    /// </summary>
    Flat
}
