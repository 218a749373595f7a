using CommunityToolkit.Mvvm.Messaging;
using selmeRex.Core.Interfaces.ViewModels;
using selmeRex.Core.Models;
using selmeRex.Maui.AppSource.Views.Messages;

namespace selmeRex.Maui.AppSource.Views.Pages;

public partial class LskBillsPage : BaseContentPage
{
    #region Events
	protected override void ViewModelChanged()
	{
		if (ViewModel is ILskBillsPageViewModel vm)
		{
			vm.PropertyChanged += OnViewModelPropertyChanged;
        }
        bool tabsInit = false;
        if (!tabsInit)
        {
            SwitcherInit();
            tabsInit = true;
        }
	}
	#endregion


    private void OnViewModelPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
	{

	}
    private void MenuButtonClicked(object sender, EventArgs e) => menuButtonBorder.Shadow = new Shadow()
    {
        Offset = new Point(-6, 6),
        Opacity = 0.8f,
        Radius = 6,
        Brush = Color.FromArgb("#3C000000"),
    };
    private async void SwitcherInit()
    {
        await Task.Delay(170);
        ((System.Windows.Input.ICommand)WeakReferenceMessenger.Default.Send(new RefreshLskCounsRequestMessage(TabHost.SelectedIndex)))?
        .Execute(null);
    }
}
