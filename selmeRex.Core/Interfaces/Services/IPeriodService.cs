namespace selmeRex.Core.Interfaces.Services;

/// <summary>
/// Описывает методы класса сервиса, занимающийся конвертацией в периоды
/// </summary>
public interface IPeriodService
{
	/// <summary>
	/// Метод преобразования из месца с годом в DateTime
	/// </summary>
	/// <param name="value">месяц и год</param>
	string? Convert(string? value);

	/// <summary>
	/// Метод обратного преобразования из DateTime в месяц с годом
	/// </summary>
	string? ConvertBack(string? value);

	/// <summary>
	/// Метод преобразования из месяца в "Xxxxx xxxx"
	/// </summary>
	string ConvertMonthToString(string? value);
}
