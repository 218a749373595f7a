// Stand-in for DevExpress.Maui.DataGrid's DataGridView (see README): only the members the app calls.
namespace DevExpress.Maui.DataGrid;

public class DataGridView : ContentView
{
    public void CollapseAllGroups(bool collapse)
    {
    }
}
