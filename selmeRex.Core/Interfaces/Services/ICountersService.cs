using selmeRex.Core.Models;

namespace selmeRex.Core.Interfaces.Services;

/// <summary>
/// Описывает метод(ы) класса сервиса, занимающийся операциями связанными со счётчиками
/// </summary>
public interface ICountersService
{
	/// <summary>
	/// Метод для получения списка счётчиков выбранного лицевого счёта
	/// </summary>
	IList<CounterModel> GetCountersForLsk(string lskId);
}
