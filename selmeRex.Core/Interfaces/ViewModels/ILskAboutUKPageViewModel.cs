using System.Collections.ObjectModel;
using selmeRex.Core.Models;

namespace selmeRex.Core.Interfaces.ViewModels;

/// <summary>
/// Описывает методы модели представления, к которой относятся страница "Лицевой счёт-О УК"
/// </summary>
public interface ILskAboutUKPageViewModel : IBasePageViewModel
{
	/// <summary>
	/// сообщение для показа о статуса происходящего на странице
	/// </summary>
	string? CurrentState { get; }

	/// <summary>
	/// название УК
	/// </summary>
	string? OrgCaption { get; }

	/// <summary>
	/// наименование УК
	/// </summary>
	string? OrgName { get; }

	/// <summary>
	/// видимость кнопки телефона
	/// </summary>
	bool IsPhoneButtonVisible { get; }

	/// <summary>
	/// видимость кнопки email
	/// </summary>
	bool IsEmailButtonVisible { get; }

	/// <summary>
	/// видимость кнопки сайта
	/// </summary>
	bool IsSiteButtonVisible { get; }

	/// <summary>
	/// Информация об УК данного ЛС
	/// </summary>
	ObservableCollection<AboutUKModel> InfoUK { get; }
}
