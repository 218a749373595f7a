/*
 * Shows a confirmation popup that closes with true when accepted and false when aborted,
 * displaying Message at the given width.
 */
using CommunityToolkit.Maui.Views;

namespace selmeRex.Maui.AppSource.Views.Controls;

public partial class ConfirmPopup : Popup
{
    public string Message { get; set; }

    public ConfirmPopup(double width, string message)
    {
        InitializeComponent();
        Message = message;
        // Message has no change notification, so it is assigned before binding to itself.
        BindingContext = this;
        rootGrid.WidthRequest = width;
    }

    private async void AcceptButtonClicked(object sender, EventArgs e)
    {
        await CloseAsync(true);
    }

    private async void AbordButtonClicked(object sender, EventArgs e)
    {
        await CloseAsync(false);
    }
}
