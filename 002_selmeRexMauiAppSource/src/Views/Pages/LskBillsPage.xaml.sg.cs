#nullable enable
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace selmeRex.Maui.AppSource.Views.Pages;
public partial class LskBillsPage : BaseContentPage
{
  sealed partial class bx
  {
    internal object LoadDataTemplate()
    {
      var label = new Label();
      label.SetBinding(
        Label.TextProperty,
        new Binding("GroupText", converter: FindConverter("PeriodCodeConverter"))
      );
      // SelfPath hands the converter the whole group object rather than one of its properties.
      label.SetBinding(
        Label.FontSizeProperty,
        new Binding(Binding.SelfPath, converter: FindConverter("GroupHeaderFontSizeConverter"))
      );
      return label;
    }

    IValueConverter FindConverter(string key)
    {
      foreach (var parent in parentValues)
      {
        if (parent is VisualElement element && element.Resources.TryGetValue(key, out var elementValue))
          return (IValueConverter)elementValue;
        if (parent is Application application && application.Resources.TryGetValue(key, out var applicationValue))
          return (IValueConverter)applicationValue;
      }
      // Used only when no parent holds the key; a miss here too throws rather than returning null.
      if (Application.Current is { } current && current.Resources.TryGetValue(key, out var currentValue))
        return (IValueConverter)currentValue;
      throw new XamlParseException($"StaticResource not found for key {key}");
    }
  }
}
