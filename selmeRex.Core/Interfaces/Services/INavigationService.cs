using selmeRex.Core.Interfaces.ViewModels;

namespace selmeRex.Core.Interfaces.Services;

/// <summary>
/// Описывает перечень страниц
/// </summary>
public enum PageType
{
	/// <summary>
	/// Главная страница
	/// </summary>
	MainMenuPage,

	/// <summary>
	/// Страница "Данные лицевого счета-Счета и/или долги"
	/// </summary>
	LskBillsPage,

	/// <summary>
	/// Страница Данные лицевого счета-Счетчики
	/// </summary>
	LskCountersPage,

	/// <summary>
	/// Страница "Данные лицевого счета-история платежей"
	/// </summary>
	LskPaysHistoryPage,

	/// <summary>
	/// Страница "Данные лицевого счета-о управляющей компании"
	/// </summary>
	LskAboutUKPage,

	/// <summary>
	/// Страница "Добавить адрес"
	/// </summary>
	AddAddressPage,

	/// <summary>
	/// Страница "Сведения о счетчике"
	/// </summary>
	CounterPage,

	/// <summary>
	/// Страница "Оплата"
	/// </summary>
	PaymentPage,

	/// <summary>
	/// Страница "Справка"
	/// </summary>
	HelpPage,

	/// <summary>
	/// Страница "Техническая поддержка"
	/// </summary>
	TechnicalSupportPage,

	/// <summary>
	/// Страница "О приложении"
	/// </summary>
	AboutThisAppPage
}

/// <summary>
/// Описывает сервис навигации между страницами
/// </summary>
public interface INavigationService
{
	/// <summary>
	/// Переход на другую страницу
	/// </summary>
	/// <param name="pageType">тип страницы, на которую требуется перейти</param>
	/// <param name="parameters">параметры, которые нужно передать на методы OnApplyParameters(), OnApplyFirstParameters(), OnApplyOtherParameters() страницы, к которой будет осуществлён переход</param>
	void GoTo(PageType pageType, IParameters? parameters = null);

	/// <summary>
	/// Переход на страницу назад
	/// </summary>
	void GoBack();
}
