using CommunityToolkit.Maui.Views;

namespace selmeRex.Core.Interfaces.Services;

/// <summary>
/// Описывает метод класса сервиса, занимающийся показом всплывающих окон
/// </summary>
public interface IPopupService
{
	/// <summary>
	/// Метод отображения всплывающего окна с информацией
	/// </summary>
	void ShowPopup(Popup popup);
}
