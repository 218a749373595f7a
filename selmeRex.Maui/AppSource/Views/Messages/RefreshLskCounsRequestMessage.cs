using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace selmeRex.Maui.AppSource.Views.Messages;

/// <summary>
/// Запрос команды обновления вкладок лицевого счёта для выбранного индекса вкладки;
/// после ответа сообщение само выполняет полученную команду
/// </summary>
public class RefreshLskCounsRequestMessage : RequestMessage<ICommand>, ICommand
{
    public RefreshLskCounsRequestMessage(int selectedIndex) => SelectedIndex = selectedIndex;

    /// <summary>
    /// Индекс выбранной вкладки
    /// </summary>
    public int SelectedIndex { get; }

    public event EventHandler CanExecuteChanged { add { } remove { } }

    public bool CanExecute(object parameter) => Response.CanExecute(parameter);

    public void Execute(object parameter) => Response.Execute(parameter);
}
