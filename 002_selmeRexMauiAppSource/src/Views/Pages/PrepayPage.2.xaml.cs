using Microsoft.Maui.Controls.Xaml;
using OnScreenSizeMarkup.Maui;
using selmeRex.Core;
using selmeRex.Maui.AppSource.Services.Abstractions;
using selmeRex.Maui.AppSource.ViewModels.Abstractions;

namespace selmeRex.Maui.AppSource.Views.Pages;

[QueryProperty(nameof(OrgId), nameof(OrgId))]
public partial class PrepayPage : ContentPage
{
    IServiceProvider _provider;
    IPrepayPageViewModel _viewModel;
    IAPIService _api;
    public static int OrgId { get; set; }

    public PrepayPage(IPrepayPageViewModel viewModel, IServiceProvider provider, IAPIService api)
    {
        BindingContext = _viewModel = viewModel;
        _provider = provider;
        _api = api;
        InitializeComponent();

        this.PrepaysGridView.CurrentCellEndEdit += PrepaysGridView_CurrentCellEndEdit;
    }

    private void PrepaysGridView_CurrentCellEndEdit(object sender, DevExpress.Maui.Grid.DataGridViewCellEditEndEventArgs e)
    {
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
    }

    protected override void OnNavigatedFrom(NavigatedFromEventArgs args)
    {
        base.OnNavigatedFrom(args);
        // Pending edits are saved whenever the page is left, whether by going back or by
        // navigating onward.
        _viewModel.SaveChangesCommand.Execute(null);
    }

    private DataTemplate CreatePeriodSumTemplate() => new DataTemplate(() =>
    {
        var layout = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            BackgroundColor = Colors.Transparent
        };

        var periodLabel = new Label
        {
            VerticalTextAlignment = TextAlignment.Center,
            Padding = new Thickness(10)
        };
        periodLabel.SetBinding(Label.TextProperty, new Binding("Name",
            converter: (IValueConverter)FindResource("PeriodCodeToPeriodStringConverter")));
        periodLabel.SetDynamicResource(Label.TextColorProperty, "DarkTertiaryColor");
        periodLabel.FontSize = ScreenSizeFontSize(periodLabel);
        periodLabel.FontAttributes = FontAttributes.Bold;
        layout.Children.Add(periodLabel);

        var sumLabel = new Label
        {
            VerticalTextAlignment = TextAlignment.Center,
            Padding = new Thickness(10)
        };
        // Currency with two decimals in the current culture, so 1234.5 shows as "$1,234.50" under
        // en-US.
        sumLabel.SetBinding(Label.TextProperty, new Binding("Sum", stringFormat: "{0:c2}"));
        sumLabel.SetDynamicResource(Label.TextColorProperty, "DarkTertiaryColor");
        sumLabel.FontSize = ScreenSizeFontSize(sumLabel);
        sumLabel.FontAttributes = FontAttributes.Bold;
        // Pushes the sum to the right edge of the row.
        sumLabel.HorizontalOptions = LayoutOptions.EndAndExpand;
        layout.Children.Add(sumLabel);

        return new ViewCell { View = layout };
    });

    /// <summary>
    /// Page resources win over application resources; a key missing from both makes the application
    /// indexer throw.
    /// </summary>
    private object FindResource(string key) =>
        Resources.TryGetValue(key, out var value) ? value : Application.Current?.Resources[key];

    private static double ScreenSizeFontSize(Label label)
    {
        // Small screens get 14 and medium 16; every other size gets 18.
        var extension = new OnScreenSizeExtension { Default = "18", Medium = "16", Small = "14" };
        // ValueTarget hands the extension the label and FontSizeProperty, as XAML would; the
        // double cast relies on that target.
        return (double)((IMarkupExtension<object>)extension).ProvideValue(new ValueTarget(label, Label.FontSizeProperty));
    }

    /// <summary>
    /// Minimal provider for ProvideValue: it answers only IProvideValueTarget and returns null for
    /// any other service.
    /// </summary>
    private sealed class ValueTarget : IServiceProvider, IProvideValueTarget
    {
        public ValueTarget(object targetObject, object targetProperty)
        {
            TargetObject = targetObject;
            TargetProperty = targetProperty;
        }

        public object TargetObject { get; }
        public object TargetProperty { get; }

        public object GetService(Type serviceType) =>
            serviceType == typeof(IProvideValueTarget) ? this : null;
    }
}
