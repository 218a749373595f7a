/*
 * Code-behind for a resource dictionary; its constructor loads the entries declared in XAML.
 */
namespace selmeRex.Maui.Resources.Styles;

public partial class Styles : ResourceDictionary
{
    public Styles()
	{
		InitializeComponent();
	}
}
