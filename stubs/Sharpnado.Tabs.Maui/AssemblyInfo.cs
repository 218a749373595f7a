// Stand-in for the Sharpnado.Tabs.Maui package, used because no registry here serves it.
// The package's XAML namespace maps to the stand-in's C# namespace Sharpnado.Tabs.
[assembly: XmlnsDefinition("http://sharpnado.com", "Sharpnado.Tabs")]
