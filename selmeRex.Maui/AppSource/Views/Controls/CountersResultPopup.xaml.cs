/*
 * Shows a list of counter results in a popup whose XAML binds to this instance; the back button
 * closes it.
 */
using CommunityToolkit.Maui.Views;
using selmeRex.Core.Models;

namespace selmeRex.Maui.AppSource.Views.Controls;

public partial class CountersResultPopup : Popup
{
    public List<CountersResultsPopupModel> Results
    { get; set; }

    public CountersResultPopup(double width, List<CountersResultsPopupModel> results)
	{
        InitializeComponent();

        Results = results;

        // Set after Results is assigned so the XAML bindings find the list.
        BindingContext = this;      
    }

  

    private async void GoBack_Clicked(object sender, EventArgs e)
    {
        await CloseAsync();
    }
}
