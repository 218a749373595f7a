using System.Windows.Input;
using selmeRex.Core.Models;

namespace selmeRex.Core.Interfaces.ViewModels;

/// <summary>
/// Описывает методы модели представления, к которой относятся страница "Главная"
/// </summary>
public interface IMainViewModel : IBaseViewModel
{
	/// <summary>
	/// Текущий лицевой счёт
	/// </summary>
	Lsk CurrentLsk { get; set; }

	/// <summary>
	/// Список лицевых счётов
	/// </summary>
	IList<Lsk> Lsks { get; set; }

	// Properties

	/// <summary>
	/// Комманда перехода на страницу "Справка"
	/// </summary>
	ICommand HelpCommand { get; init; }

	/// <summary>
	/// Комманда перехода на страницу "Техническая поддержка"
	/// </summary>
	ICommand TechnicalSupportCommand { get; init; }

	/// <summary>
	/// Комманда перехода на страницу "О приложении"
	/// </summary>
	ICommand AboutThisAppCommand { get; init; }

	/// <summary>
	/// Комманда удаления текущего лицевого счёта
	/// </summary>
	ICommand DeleteCurrentAddressCommand { get; init; }

	/// <summary>
	/// Комманда получения списка лицевых счётов
	/// </summary>
	ICommand GetLsksCommand { get; init; }

	/// <summary>
	/// Комманда инициализации всплывания звёздочек в приложении
	/// </summary>
	ICommand InitParticleCommand { get; }
}
