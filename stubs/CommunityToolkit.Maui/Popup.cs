// Stand-in for CommunityToolkit.Maui's Popup (see README): only the members the app calls.
namespace CommunityToolkit.Maui.Views;

public class Popup : ContentView
{
}
