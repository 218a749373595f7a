namespace selmeRex.Core.Exceptions;

/// <summary>
/// Исключение при отсутствии интернет соединения
/// </summary>
public class InternetConnectionException : Exception
{
}
