using System.Collections.ObjectModel;
using System.Windows.Input;
using selmeRex.Core.Models;

namespace selmeRex.Core.Interfaces.ViewModels;

/// <summary>
/// Описывает методы модели представления, к которой относятся страница "Лицевой счёт-Счетчики"
/// </summary>
public interface ILskCountersPageViewModel : IBasePageViewModel
{
	/// <summary>
	/// Список счётчиков
	/// </summary>
	ObservableCollection<CounterModel>? CounterModels { get; set; }

	/// <summary>
	/// Полученный список счётчиков текущего лицевого счёта в текущем доме
	/// </summary>
	IList<CounterModel>? CurrentLskCounters { get; set; }

	/// <summary>
	/// Текущий счётчик
	/// </summary>
	CounterModel? CurrentCounter { get; set; }

	/// <summary>
	/// Текущий индекс счётчика
	/// </summary>
	int CurrentCounterIndex { get; set; }

	/// <summary>
	/// Объёмы
	/// </summary>
	Dictionary<string, string>? Volumes { get; set; }

	/// <summary>
	/// Новые объёмы
	/// </summary>
	Dictionary<string, string> NewVolumes { get; set; }

	/// <summary>
	/// Комманда для нажатия на Entry
	/// </summary>
	ICommand CounterCommand { get; }

	/// <summary>
	/// Комманда отправки показания счётчика
	/// </summary>
	ICommand SendCountersCommand { get; }

	/// <summary>
	/// Комманда обновления страницы
	/// </summary>
	void ReloadCounters();
}
