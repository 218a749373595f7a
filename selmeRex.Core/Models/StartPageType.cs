namespace selmeRex.Core.Models;

/// <summary>
/// Тип стартовой страницы в зависимости от того, есть ли интернет и был ли сохранён хоть один лицевой счёт
/// </summary>
public enum StartPageType
{
    /// <summary>
    /// Неопределённое значение стартовой страницы. Может быть тогда, когда не определился тип страницы в зависимости от наличия интернета и сохранения лицевых счётов
    /// </summary>
    None,

    /// <summary>
    /// Авторизация
    /// </summary>
    AuthPage,

    /// <summary>
    /// Добавление первого лицевого счёта
    /// </summary>
    FirstTimeAddAddressPage,

    /// <summary>
    /// Главная страница
    /// </summary>
    AppShell,

    /// <summary>
    /// Отображение исключений
    /// </summary>
    ExceptionPage
}
