using System.Collections.ObjectModel;
using selmeRex.Core.Models;

namespace selmeRex.Core.Interfaces.ViewModels;

/// <summary>
/// Описывает метод модели представления, к которой относятся страница "Лицевой счёт-История платежей"
/// </summary>
public interface ILskPaysHistoryPageViewModel : IBasePageViewModel
{
	/// <summary>
	/// Сообщение для показа о статуса происходящего на странице
	/// </summary>
	string? PaysHistoryCurrentState { get; }

	ObservableCollection<PayHistoryModel>? PaysHistoryModels { get; }
}
