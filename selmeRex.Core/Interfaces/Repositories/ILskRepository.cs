using selmeRex.Core.Models;

namespace selmeRex.Core.Interfaces.Repositories;

public interface ILskRepository
{
	/// <summary>
	/// Метод для получения необходимых данных для лицевого счёта
	/// </summary>
	Lsk GetLsk(string lskId);

	/// <summary>
	/// Метод для получения списка лицевых счётов
	/// </summary>
	IList<Lsk> GetLsks();
}
