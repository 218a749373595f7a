using selmeRex.Core.Models;

namespace selmeRex.Core.Interfaces.Services;

public interface ILskService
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
