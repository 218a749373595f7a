using CommunityToolkit.Maui.Core.Extensions;
using UraniumUI.Material.Controls;

namespace selmeRex.Maui.AppSource.Views.Pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PaymentPage : BaseContentPage
{
}
