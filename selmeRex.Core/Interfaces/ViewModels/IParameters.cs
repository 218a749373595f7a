namespace selmeRex.Core.Interfaces.ViewModels;

/// <summary>
/// Описывает параметры, передаваемые странице при навигации
/// </summary>
public interface IParameters
{
}
