using CommunityToolkit.Mvvm.Messaging;
using DevExpress.Maui.DataGrid;
using selmeRex.Maui.AppSource.Services;
using SimpleToolkit.SimpleShell;
using selmeRex.Maui.AppSource.ViewModels;
using selmeRex.Maui.AppSource.Views.Controls;
using selmeRex.Core.Interfaces.ViewModels;
using selmeRex.Core.Models;
using selmeRex.Core.ApiDataException;

namespace selmeRex.Maui.AppSource.Views.Pages;

public partial class LskBillsPage : BaseContentPage
{
    private DataTemplate LoadDataTemplate()
    {
        return new DataTemplate(() =>
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty,
                new Binding("GroupText", converter: FindConverter("PeriodCodeConverter")));
            // "." binds the header's whole binding context, so the font-size converter sees the
            // entire group, not just GroupText.
            label.SetBinding(Label.FontSizeProperty,
                new Binding(".", converter: FindConverter("GroupHeaderFontSizeConverter")));
            return label;
        });
    }

    /// <summary>
    /// Page resources win over application resources with the same key. Returns null when neither
    /// holds an IValueConverter, and the binding then passes the raw value.
    /// </summary>
    private IValueConverter? FindConverter(string key)
    {
        if (Resources.TryGetValue(key, out var value) && value is IValueConverter pageConverter)
            return pageConverter;

        if (Application.Current != null
            && Application.Current.Resources.TryGetValue(key, out var appValue)
            && appValue is IValueConverter appConverter)
            return appConverter;

        return null;
    }
}
