namespace selmeRex.Core.Models;

/// <summary>
/// Описывает тип состояния иллюстрации в зависимости от времени года и дня
/// </summary>
public enum IllustrationConditionType
{
    /// <summary>
    /// Весенний день
    /// </summary>
    SpringDay,

    /// <summary>
    /// Весенняя ночь
    /// </summary>
    SpringNight,

    /// <summary>
    /// Летний день
    /// </summary>
    SummerDay,

    /// <summary>
    /// Летняя ночь
    /// </summary>
    SummerNight,

    /// <summary>
    /// Осенний день
    /// </summary>
    AutumnDay,

    /// <summary>
    /// Осенняя ночь
    /// </summary>
    AutumnNight,

    /// <summary>
    /// Зимний день
    /// </summary>
    WinterDay,

    /// <summary>
    /// Зимняя ночь
    /// </summary>
    WinterNight
}

/// <summary>
/// Способ оплаты счётов
/// </summary>
public enum PaymentMethod
{
    /// <summary>
    /// ВАТ
    /// </summary>
    VAT,

    /// <summary>
    /// Банковская карта
    /// </summary>
    BankCard
}
