/*
 * Shows a popup with a message and an icon picked by message type, binds its XAML to its own
 * properties, and closes when its close button is clicked.
 */
using CommunityToolkit.Maui.Views;
using selmeRex.Core.Models;

namespace selmeRex.Maui.AppSource.Views.Controls;

public partial class ActionPopup : Popup
{

    public string Message { get; set; }

    public string Icon { get; set; }

    public ActionPopup(double width, string message, ActionPopupMessageType messageType)
    {
        InitializeComponent();
        Message = message;

        // Any message type outside these four cases leaves Icon null.
        switch (messageType)
        {
            case ActionPopupMessageType.Information:
                Icon = "common_icons_icon_info.png";
                break;
            case ActionPopupMessageType.Warning:
                Icon = "common_icons_icon_warning.svg";
                break;
            case ActionPopupMessageType.Error:
                Icon = "common_icons_icon_error.svg";
                break;
            case ActionPopupMessageType.NoInternet:
                Icon = "common_icons_icon_nointernet.svg";
                break;
        }

        // This runs after Message and Icon are set because they raise no change notice, so
        // bindings only read their values now.
        BindingContext = this;

        rootGrid.WidthRequest = width;
    }

    private void CloseButtonClicked(object sender, EventArgs e)
    {
        Close();
    }
}
