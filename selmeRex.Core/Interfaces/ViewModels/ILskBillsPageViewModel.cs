using System.Collections.ObjectModel;
using selmeRex.Core.Models;

namespace selmeRex.Core.Interfaces.ViewModels;

/// <summary>
/// Описывает методы модели представления, к которой относятся страница "Лицевой счёт-Счета и/или долги"
/// </summary>
public interface ILskBillsPageViewModel : IBasePageViewModel
{
	/// <summary>
	/// Сообщение для показа о статуса происходящего на странице долгов
	/// </summary>
	string? DebtsCurrentState { get; }

	/// <summary>
	/// Сообщение для показа о статуса выполнения странице счетов
	/// </summary>
	string? CountsCurrentState { get; }

	/// <summary>
	/// Список долгов
	/// </summary>
	ObservableCollection<DebtModel>? DebtsModels { get; }

	/// <summary>
	/// Список счетов
	/// </summary>
	ObservableCollection<CountModel>? CountsModels { get; }
}
