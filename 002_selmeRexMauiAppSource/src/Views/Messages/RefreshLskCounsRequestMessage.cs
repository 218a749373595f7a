using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace selmeRex.Maui.AppSource.Views.Messages;

/// <summary>
/// Запрос команды обновления вкладок лицевого счёта для выбранного индекса вкладки
/// </summary>
public class RefreshLskCounsRequestMessage : RequestMessage<ICommand>
{
    public RefreshLskCounsRequestMessage(int selectedIndex) => SelectedIndex = selectedIndex;

    /// <summary>
    /// Индекс выбранной вкладки
    /// </summary>
    public int SelectedIndex { get; }
}
