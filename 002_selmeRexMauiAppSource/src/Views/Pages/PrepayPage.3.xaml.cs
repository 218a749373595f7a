using System.ComponentModel;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Core.Extensions;
using DevExpress.Maui.DataGrid;
using Maui.Tabs;
using MauiPopup;
using MauiPopup.Views;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using selmeRex.Core;
using SimpleToolkit.SimpleShell.Converters;

namespace selmeRex.Maui.AppSource.Views.Pages;

public partial class PrepayPage
{

    #region INotifyPropertyChanged

    /// <summary>
    /// The new keyword hides the inherited event, so handlers attached through a base-class
    /// reference, including bindings, go to the base event and never see this one.
    /// </summary>
    public new event PropertyChangedEventHandler? PropertyChanged;


    #endregion
    #region INotifyPropertyChanging

    public new event PropertyChangingEventHandler? PropertyChanging;

    #endregion

    #region Templates

    private static DataTemplate CreateServiceSumTemplate() => new DataTemplate(() =>
    {
        var grid = new Grid
        {
            Padding = new Thickness(20d, 10d),
            ColumnSpacing = 15d
        };
        // The Auto column takes the fine's width first, and the two star columns split what
        // remains equally.
        grid.ColumnDefinitions = new ColumnDefinitionCollection(
            new ColumnDefinition(GridLength.Star),
            new ColumnDefinition(GridLength.Star),
            new ColumnDefinition(GridLength.Auto));

        var servNameLabel = new Label
        {
            FontSize = 10d,
            HorizontalOptions = LayoutOptions.Start,
            VerticalOptions = LayoutOptions.Center,
            VerticalTextAlignment = TextAlignment.Center,
            MaximumWidthRequest = 180d
        };
        // A dynamic resource keeps the colour following theme changes at runtime.
        servNameLabel.SetDynamicResource(Label.TextColorProperty, "DarkTertiaryColor");
        servNameLabel.SetBinding(Label.TextProperty, new Binding("ServName"));
        // With no column set, the name sits in column 0.
        grid.Children.Add(servNameLabel);

        var summLabel = new Label
        {
            FontSize = 10d,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.End,
            VerticalTextAlignment = TextAlignment.Center,
            HorizontalTextAlignment = TextAlignment.End
        };
        Grid.SetColumn(summLabel, 1);
        summLabel.SetDynamicResource(Label.TextColorProperty, "DarkTertiaryColor");
        // "c2" formats as currency with two decimals in the current culture; under en-US, 1234.5
        // shows as "$1,234.50".
        summLabel.SetBinding(Label.TextProperty, new Binding("Summ", stringFormat: "{0:c2}"));
        grid.Children.Add(summLabel);

        var fineLabel = new Label
        {
            FontSize = 10d,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.End,
            VerticalTextAlignment = TextAlignment.Center,
            HorizontalTextAlignment = TextAlignment.End
        };
        Grid.SetColumn(fineLabel, 2);
        fineLabel.SetDynamicResource(Label.TextColorProperty, "DarkTertiaryColor");
        fineLabel.SetBinding(Label.TextProperty, new Binding("Fine", stringFormat: "{0:c2}"));
        grid.Children.Add(fineLabel);

        // The grid is wrapped in a ViewCell because list-style templates must produce a Cell, not
        // a bare view.
        return new ViewCell { View = grid };
    });

    #endregion
}
