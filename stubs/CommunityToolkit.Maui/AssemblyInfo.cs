// Stand-in for the CommunityToolkit.Maui package, used because no registry here serves it.
// The package's XAML namespace maps to the stand-in's C# namespaces that XAML uses.
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Views")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Layouts")]
