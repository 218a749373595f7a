// Stand-in for the OnScreenSizeMarkup.Maui package, used because no registry here serves it.
// {OnScreenSize Default=…, Medium=…, Small=…}: a value that depends on the screen size. The screen
// is taken as medium-sized, so the value is Medium if given, else Default, converted to the type
// of the property it is set on (text "12" becomes 12.0 for FontSize, "0, 10, 0, 0" a Thickness).
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace OnScreenSizeMarkup.Maui;

public class OnScreenSizeExtension : IMarkupExtension<object>
{
    public object Default { get; set; }

    public object Medium { get; set; }

    public object Small { get; set; }

    public object ProvideValue(IServiceProvider serviceProvider)
    {
        var target = serviceProvider?.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
        var targetType = target?.TargetProperty switch
        {
            BindableProperty property => property.ReturnType,
            PropertyInfo property => property.PropertyType,
            _ => null
        };
        return ConvertTo(Medium ?? Default, targetType);
    }

    object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);

    static object ConvertTo(object value, Type type)
    {
        if (value == null || type == null || type.IsInstanceOfType(value))
            return value;
        var text = Convert.ToString(value, CultureInfo.InvariantCulture);
        return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
    }
}
