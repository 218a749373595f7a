/*
 * Hosts a policy view model built from the given PolicyMode, pads for safe-area insets except the
 * bottom, and closes by popping the modal stack.
 */
using selmeRex.Core.Models;
using selmeRex.Maui.AppSource.ViewModels;

namespace selmeRex.Maui.AppSource.Views.Pages;
public partial class PolicyPage : ContentPage
{
	public PolicyPage(PolicyMode policyMode)
	{
		InitializeComponent();

		BindingContext = new PolicyViewModel(policyMode);
	}

	private void OnSafeAreaChanged(Thickness safeArea)
	{
		// The bottom inset is ignored, so content can extend to the lower screen edge.
		Padding = new(safeArea.Left, safeArea.Top, safeArea.Right, 0);
	}

	private async void CloseButtonClicked(object sender, EventArgs e)
	{
		await Navigation.PopModalAsync();
	}
}
