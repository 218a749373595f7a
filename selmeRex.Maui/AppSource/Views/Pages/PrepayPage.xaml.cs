/*
 * Builds a modal prepayment screen entirely in code: a grouped list of periods with per-service
 * sums and fines bound to the view model's PrepayModels, a summary of the amount due and
 * commission, an SBP or card choice, and Next and Close buttons. Checking a payment method fetches
 * the commission synchronously, rewrites the summary labels and stores the method code on the view
 * model. Next reads that code, together with stored user data, to build a JSON request, which it
 * sends only when internet access is available. Screen-size dependent values come from
 * OnScreenSizeExtension, run outside XAML through hand-built service providers. Leaving the page
 * executes the view model's save command.
 */
using selmeRex.Core.Models;
using System.Collections.ObjectModel;
using Microsoft.Maui.Controls.Shapes;
using OnScreenSizeMarkup.Maui;
using selmeRex.Maui.AppSource.Converters;
using selmeRex.Maui.AppSource.Models;
using selmeRex.Maui.AppSource.ViewModels;
using System.Text.Json;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using Microsoft.Maui.Graphics.Platform;

namespace selmeRex.Maui.AppSource.Views.Pages;

[QueryProperty(nameof(OrgId), nameof(OrgId))]
public partial class PrepayPage : ContentPage
{
    /// <summary>
    /// Static, so a value delivered as a query parameter is shared by every instance of this page.
    /// </summary>
    public static int OrgId { get; set; }

    /// <summary>
    /// Created once per page, and its token is handed to every SendPay call made from this page.
    /// </summary>
    private readonly CancellationTokenSource _cancellationTokenSource;
    private PrepayViewModel _viewModel;

    /// <summary>
    /// These controls are all created in InitializeComponent; the constructor and the radio-button
    /// handlers read them afterwards.
    /// </summary>
    private Grid rootGrid;
    private Label sumToPayLabel;
    private Label commissionLabel;
    private InputKit.Shared.Controls.RadioButton sbpRadioButton;
    private InputKit.Shared.Controls.RadioButton cardRadioButton;
    private Grid appBar;
    private Border closeButtonBorder;

    /// <summary>
    /// Builds a view model from the raw debt data and delegates to the main constructor.
    /// </summary>
    public PrepayPage(ObservableCollection<PayDebtModel> payDebtModels, string sum, string[] periods, string[] exts)
        : this(new PrepayViewModel(payDebtModels, sum, periods, exts))
    {
    }

    public PrepayPage(PrepayViewModel prepayViewModel)
    {
        // Must run before the scaling calls below, which pass in the fields this method assigns.
        InitializeComponent();

        _viewModel = prepayViewModel;
        BindingContext = prepayViewModel;

        _cancellationTokenSource = new CancellationTokenSource();

        // Scaling is initialised with the display density before any reference size is registered.
        OnScreenSizeMarkup.Maui.OnScreenScaling.InitializeWithMode(OnScreenSizeMarkup.Maui.PageType.Content,
            OnScreenSizeMarkup.Maui.ScaleFactor.High, (float)DeviceDisplay.MainDisplayInfo.Density);
        OnScreenSizeMarkup.Maui.OnScreenScaling.AddReferenceSize(rootGrid, ScaleFactor.Higher);
        OnScreenSizeMarkup.Maui.OnScreenScaling.AddReferenceSize(sumToPayLabel, ScaleFactor.Higher);
        OnScreenSizeMarkup.Maui.OnScreenScaling.AddReferenceSize(commissionLabel, ScaleFactor.Higher);
        OnScreenSizeMarkup.Maui.OnScreenScaling.AddReferenceSize(sbpRadioButton, ScaleFactor.Higher);
        OnScreenSizeMarkup.Maui.OnScreenScaling.AddReferenceSize(cardRadioButton, ScaleFactor.Higher);
        OnScreenSizeMarkup.Maui.OnScreenScaling.AddReferenceSize(appBar, ScaleFactor.Higher);
    }

    /// <summary>
    /// Tells nullable analysis that every listed field is assigned when this method returns. The
    /// page styles and converters are added first, so later lookups find them. The content grid's
    /// rows are 0 (app-bar height), 1 (caption), 2 (1-pixel separator), 3 (star-sized list), 4
    /// (3-pixel separator), 5 (summary), 6 (method choice) and 7 (Next button). The app bar is
    /// added to the root grid with no row, so it overlays row 0 at the top right.
    /// </summary>
    [MemberNotNull(nameof(rootGrid), nameof(sumToPayLabel), nameof(commissionLabel), nameof(sbpRadioButton),
        nameof(cardRadioButton), nameof(appBar), nameof(closeButtonBorder))]
    private void InitializeComponent()
    {
        Title = "PrepayPage";
        Background = (Brush)FindStaticResource("DarkSecondaryBrush");

        Resources.Add("DetailLabelStyle", new Style(typeof(Label))
        {
            Setters =
            {
                new Setter { Property = Label.TextTransformProperty, Value = TextTransform.Uppercase },
                new Setter { Property = Label.FontFamilyProperty, Value = "TenorSans" },
                new Setter { Property = Label.FontSizeProperty, Value = 12d },
                new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center },
                new Setter { Property = Label.TextColorProperty, Value = FindStaticResource("DarkTertiaryColor") }
            }
        });
        Resources.Add("DetailContentLabelStyle", new Style(typeof(Label))
        {
            Setters =
            {
                new Setter { Property = Label.FontFamilyProperty, Value = "RalewayRegular" },
                new Setter { Property = Label.FontSizeProperty, Value = 12d },
                new Setter { Property = Label.TextColorProperty, Value = FindStaticResource("TertiaryColor") }
            }
        });
        Resources.Add("PeriodCodeToPeriodStringConverter", new PeriodCodeToPeriodStringConverter());
        Resources.Add("PeriodStringToKeyConverter", new PeriodStringToKeyConverter());

        var appBarHeight = Convert.ToDouble(FindStaticResource("AppBarHeight"));

        rootGrid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Star),
                new RowDefinition(new GridLength(80))
            }
        };

        var contentGrid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(new GridLength(appBarHeight)),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(new GridLength(1)),
                new RowDefinition(GridLength.Star),
                new RowDefinition(new GridLength(3)),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)
            }
        };

        var distributionLabel = new Label
        {
            HorizontalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Center,
            Style = (Style)Resources["DetailLabelStyle"],
            Text = "Оплата будет распределена следующим образом:"
        };
        Grid.SetRow(distributionLabel, 1);
        SetOnScreenSize(distributionLabel, Label.FontSizeProperty, "16", "15", "14");
        contentGrid.Children.Add(distributionLabel);

        var topSeparator = new Rectangle
        {
            Margin = new Thickness(20, 0, 20, 10),
            HeightRequest = 1,
            VerticalOptions = LayoutOptions.Fill
        };
        Grid.SetRow(topSeparator, 2);
        topSeparator.SetDynamicResource(Shape.FillProperty, "DarkTertiaryColor");
        contentGrid.Children.Add(topSeparator);

        var prepayListView = new ListView
        {
            Margin = new Thickness(20, 16),
            BackgroundColor = Colors.Transparent,
            HorizontalOptions = LayoutOptions.Center,
            HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
            SelectionMode = ListViewSelectionMode.None,
            SeparatorVisibility = SeparatorVisibility.Default,
            VerticalScrollBarVisibility = ScrollBarVisibility.Never,
            IsGroupingEnabled = true,
            GroupHeaderTemplate = CreatePeriodSumTemplate()
        };
        Grid.SetRow(prepayListView, 3);
        prepayListView.SetDynamicResource(ListView.SeparatorColorProperty, "DarkTertiaryColor");
        prepayListView.SetBinding(ListView.ItemsSourceProperty, "PrepayModels");

        var headerGrid = new Grid
        {
            Padding = new Thickness(20, 10),
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto)
            },
            ColumnSpacing = 15
        };

        var serviceHeaderLabel = new Label
        {
            FontSize = 14,
            HorizontalOptions = LayoutOptions.Start,
            VerticalOptions = LayoutOptions.Center,
            VerticalTextAlignment = TextAlignment.Center,
            FontAttributes = FontAttributes.Bold,
            Text = "Услуга"
        };
        serviceHeaderLabel.SetDynamicResource(Label.TextColorProperty, "DarkTertiaryColor");
        headerGrid.Children.Add(serviceHeaderLabel);

        var sumHeaderLabel = new Label
        {
            FontSize = 14,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.End,
            VerticalTextAlignment = TextAlignment.Center,
            HorizontalTextAlignment = TextAlignment.End,
            FontAttributes = FontAttributes.Bold,
            Text = "Сумма"
        };
        Grid.SetColumn(sumHeaderLabel, 1);
        sumHeaderLabel.SetDynamicResource(Label.TextColorProperty, "DarkTertiaryColor");
        headerGrid.Children.Add(sumHeaderLabel);

        var penaltyHeaderLabel = new Label
        {
            FontSize = 14,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.End,
            VerticalTextAlignment = TextAlignment.Center,
            HorizontalTextAlignment = TextAlignment.End,
            FontAttributes = FontAttributes.Bold,
            Text = "Пеня"
        };
        Grid.SetColumn(penaltyHeaderLabel, 2);
        penaltyHeaderLabel.SetDynamicResource(Label.TextColorProperty, "DarkTertiaryColor");
        headerGrid.Children.Add(penaltyHeaderLabel);

        prepayListView.Header = headerGrid;
        prepayListView.ItemTemplate = CreateServiceSumTemplate();
        contentGrid.Children.Add(prepayListView);

        var bottomSeparator = new Rectangle
        {
            Margin = new Thickness(20, 0, 20, 10),
            HeightRequest = 3,
            VerticalOptions = LayoutOptions.Fill
        };
        Grid.SetRow(bottomSeparator, 4);
        bottomSeparator.SetDynamicResource(Shape.FillProperty, "DarkTertiaryColor");
        contentGrid.Children.Add(bottomSeparator);

        var summaryBorder = new Border
        {
            Padding = new Thickness(20)
        };
        Grid.SetRow(summaryBorder, 5);
        SetOnScreenSize(summaryBorder, View.MarginProperty, "20, 20, 20, 0", "20, 20, 20, 0", "20, 10, 20, 0");

        var summaryLayout = new VerticalStackLayout();

        sumToPayLabel = new Label
        {
            Text = "Сумма к оплате: ",
            Style = (Style)Resources["DetailLabelStyle"]
        };
        SetOnScreenSize(sumToPayLabel, Label.FontSizeProperty, "18", "16", "14");
        summaryLayout.Children.Add(sumToPayLabel);

        commissionLabel = new Label
        {
            Text = "В том числе вознаграждение за электронный сервис: ",
            Style = (Style)Resources["DetailContentLabelStyle"]
        };
        SetOnScreenSize(commissionLabel, Label.FontSizeProperty, "10", "10", "8");
        summaryLayout.Children.Add(commissionLabel);

        summaryBorder.Content = summaryLayout;
        contentGrid.Children.Add(summaryBorder);

        var paymentMethodGroup = new InputKit.Shared.Controls.RadioButtonGroupView
        {
            Orientation = StackOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.Center
        };
        Grid.SetRow(paymentMethodGroup, 6);
        SetOnScreenSize(paymentMethodGroup, View.MarginProperty, "0, 20, 0, 0", "0, 20, 0, 0", "0, 10, 0, 0");

        var sbpLayout = new VerticalStackLayout
        {
            Margin = new Thickness(10)
        };

        var sbpIcon = new SimpleToolkit.Core.Icon
        {
            Source = ImageSource.FromFile("common_icons_icon_sbp.svg"),
            TintColor = Colors.White
        };
        SetOnScreenSize(sbpIcon, VisualElement.HeightRequestProperty, "30", "28", "26");
        SetOnScreenSize(sbpIcon, VisualElement.WidthRequestProperty, "30", "28", "26");
        sbpLayout.Children.Add(sbpIcon);

        sbpRadioButton = new InputKit.Shared.Controls.RadioButton
        {
            Text = "СБП",
            Margin = new Thickness(0, 10, 0, 0)
        };
        SetOnScreenSize(sbpRadioButton, InputKit.Shared.Controls.RadioButton.TextFontSizeProperty, "12", "11", "10");
        sbpRadioButton.SetDynamicResource(InputKit.Shared.Controls.RadioButton.ColorProperty, "PrimaryColor");
        sbpRadioButton.SetDynamicResource(InputKit.Shared.Controls.RadioButton.CircleColorProperty, "PrimaryColor");
        sbpRadioButton.SetDynamicResource(InputKit.Shared.Controls.RadioButton.TextColorProperty, "TertiaryColor");
        sbpRadioButton.Checked += SbpRadioButtonChecked;
        sbpLayout.Children.Add(sbpRadioButton);
        paymentMethodGroup.Children.Add(sbpLayout);

        var cardLayout = new VerticalStackLayout
        {
            Margin = new Thickness(10)
        };

        var cardIcon = new SimpleToolkit.Core.Icon
        {
            Source = ImageSource.FromFile("common_icons_icon_paymentcard.svg"),
            TintColor = Colors.White
        };
        SetOnScreenSize(cardIcon, VisualElement.HeightRequestProperty, "30", "28", "26");
        SetOnScreenSize(cardIcon, VisualElement.WidthRequestProperty, "30", "28", "26");
        cardLayout.Children.Add(cardIcon);

        cardRadioButton = new InputKit.Shared.Controls.RadioButton
        {
            Text = "Банковской картой",
            WidthRequest = 105,
            Margin = new Thickness(0, 10, 0, 0)
        };
        SetOnScreenSize(cardRadioButton, InputKit.Shared.Controls.RadioButton.TextFontSizeProperty, "12", "11", "10");
        cardRadioButton.SetDynamicResource(InputKit.Shared.Controls.RadioButton.ColorProperty, "PrimaryColor");
        cardRadioButton.SetDynamicResource(InputKit.Shared.Controls.RadioButton.CircleColorProperty, "PrimaryColor");
        cardRadioButton.SetDynamicResource(InputKit.Shared.Controls.RadioButton.TextColorProperty, "TertiaryColor");
        cardRadioButton.Checked += CardRadioButtonChecked;
        cardLayout.Children.Add(cardRadioButton);
        paymentMethodGroup.Children.Add(cardLayout);

        contentGrid.Children.Add(paymentMethodGroup);

        var paymentButtonBorder = new Border
        {
            Style = (Style)FindStaticResource("RectButtonBorderStyle"),
            VerticalOptions = LayoutOptions.Start
        };
        Grid.SetRow(paymentButtonBorder, 7);
        SetOnScreenSize(paymentButtonBorder, View.MarginProperty, "20, 20, 20, 0", "20, 20, 20, 20", "20, 20, 20, 0");

        var paymentButton = new SimpleToolkit.Core.ContentButton
        {
            Style = (Style)FindStaticResource("RectContentButtonStyle")
        };
        paymentButton.Clicked += PaymentButtonClicked;

        var paymentButtonLayout = new HorizontalStackLayout
        {
            HorizontalOptions = LayoutOptions.Center,
            Spacing = 10
        };
        paymentButtonLayout.Children.Add(new Label
        {
            Text = "Далее",
            Style = (Style)FindStaticResource("RectButtonLabelStyle")
        });
        paymentButtonLayout.Children.Add(new SimpleToolkit.Core.Icon
        {
            Source = ImageSource.FromFile("common_icons_icon_arrowright.svg"),
            TintColor = Colors.White,
            HeightRequest = 20,
            WidthRequest = 20,
            Margin = new Thickness(0, 0, 0, -2)
        });

        paymentButton.Content = paymentButtonLayout;
        paymentButtonBorder.Content = paymentButton;
        contentGrid.Children.Add(paymentButtonBorder);

        rootGrid.Children.Add(contentGrid);

        appBar = new Grid
        {
            VerticalOptions = LayoutOptions.Start,
            HorizontalOptions = LayoutOptions.End,
            HeightRequest = appBarHeight
        };
        CompressedLayout.SetIsHeadless(appBar, true);

        closeButtonBorder = new Border
        {
            Style = (Style)FindStaticResource("AppBarButtonBorderStyle"),
            InputTransparent = false
        };

        var closeButton = new SimpleToolkit.Core.ContentButton
        {
            InputTransparent = false
        };
        closeButton.Clicked += CloseButtonClicked;
        closeButton.Content = new SimpleToolkit.Core.Icon
        {
            Source = ImageSource.FromFile("common_icons_icon_close.png"),
            Style = (Style)FindStaticResource("AppBarButtonIconStyle")
        };

        closeButtonBorder.Content = closeButton;
        appBar.Children.Add(closeButtonBorder);
        rootGrid.Children.Add(appBar);

        Content = rootGrid;
    }

    /// <summary>
    /// Page resources are checked first, then application resources. The null-forgiving operator
    /// means that with no current application this throws, rather than returning null as
    /// FindResource does.
    /// </summary>
    private object FindStaticResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
        {
            return value;
        }

        return Application.Current!.Resources[key];
    }

    /// <summary>
    /// Takes the default, medium and small values as strings and assigns whatever the extension
    /// returns directly with SetValue, so that result must already suit the property's type.
    /// </summary>
    private static void SetOnScreenSize(BindableObject target, BindableProperty property, string defaultValue, string mediumValue, string smallValue)
    {
        var extension = new OnScreenSizeExtension
        {
            Default = defaultValue,
            Medium = mediumValue,
            Small = smallValue
        };

        // The provider registers only IProvideValueTarget, carrying the target object and
        // property, as the XAML loader would supply them.
        var serviceProvider = new Microsoft.Maui.Controls.Xaml.Internals.XamlServiceProvider();
        serviceProvider.Add(typeof(Microsoft.Maui.Controls.Xaml.IProvideValueTarget),
            new Microsoft.Maui.Controls.Xaml.Internals.SimpleValueTargetProvider(
                new object[] { target },
                property,
                new Microsoft.Maui.Controls.Internals.INameScope[]
                {
                    new Microsoft.Maui.Controls.Internals.NameScope(),
                    new Microsoft.Maui.Controls.Internals.NameScope()
                },
                false));

        target.SetValue(property, ((Microsoft.Maui.Controls.Xaml.IMarkupExtension<object>)extension).ProvideValue(serviceProvider));
    }

    private void CloseButtonClicked(object? sender, EventArgs e)
    {
        // Closes by popping the modal stack, so this page is expected to be shown modally.
        Navigation.PopModalAsync();
    }

    private async void PaymentButtonClicked(object? sender, EventArgs e)
    {
        // With no stored user data, an empty dictionary is used, so every field lookup below
        // yields null.
        var userData = Preferences.GetDictionaryPreferenceByKey(DbConstants.UserData)
            ?? new Dictionary<string, string?>();

		// Only "2" is labelled as card; any other value, including an unset type, reads as SBP.
		// For example, type "2" gives "Предоплата банковской картой. Плательщик: …".
		var annotations = $"Предоплата {(_viewModel.PaymentType == "2" ? "банковской картой" : "СБП")}. Плательщик: {userData.GetValueOrDefault("FIO")};\n{_viewModel.SelectedPeriodString}";
		// String values are escaped with JsonEncodedText and quoted, with null replaced by an
		// empty string. The amount is inserted unquoted as a number.
		var json = $"{{" +
            $"\"amount\": {_viewModel.TotalSum}," +
            $"\"id_dog\": \"{JsonEncodedText.Encode(userData.GetValueOrDefault("ID_DOG") ?? string.Empty)}\"," +
            $"\"id_service\": \"{JsonEncodedText.Encode(Convert.ToString(_viewModel.ServiceId) ?? string.Empty)}\"," +
            $"\"phone\": \"{JsonEncodedText.Encode(userData.GetValueOrDefault("PHONE") ?? string.Empty)}\"," +
            $"\"annotation\":\"{JsonEncodedText.Encode(annotations)}\"}}\n";

        // Without internet access, the click does nothing and shows no message.
        if (Connectivity.NetworkAccess == NetworkAccess.Internet)
        {
            await _viewModel.SendPay(json, _cancellationTokenSource.Token);
        }
    }

	/// <summary>
	/// The handler acts only when this button has become checked, so "1" is requested just for SBP
	/// selection.
	/// </summary>
	private void SbpRadioButtonChecked(object? sender, EventArgs e)
	{
		if (sbpRadioButton.IsChecked)
			ShowCommission("1");
	}

	/// <summary>
	/// Likewise, only a checked card button requests commission for type "2".
	/// </summary>
	private void CardRadioButtonChecked(object? sender, EventArgs e)
	{
		if (cardRadioButton.IsChecked)
			ShowCommission("2");
	}

	/// <summary>
	/// Показывает итог с комиссией портала для способа оплаты ("1" - СБП, "2" - карта) и запоминает способ
	/// </summary>
	private void ShowCommission(string paymentType)
	{
		// The decimal comma becomes a dot before sending, e.g. 1234,56 → "1234.56". Reading Result
		// blocks the UI thread until the server answers.
		var vpayModel = selmeRex.Core.SettingsStorage.SettingsApp.App_RestService.GetVpay(_viewModel.TotalSum.ToString().Replace(",", "."), paymentType).Result;
		// The commission is parsed with the invariant culture and added to the total. For example,
		// a total of 1000 and a Summ of "15.5" show 1015.5 as currency in the current culture.
		sumToPayLabel.Text = string.Format("Сумма к оплате: {0:c}", _viewModel.TotalSum + Convert.ToDecimal(vpayModel.Summ, System.Globalization.CultureInfo.InvariantCulture));
		// An empty Text shows the commission amount; any other Text is shown as is, after an
		// asterisk.
		commissionLabel.Text = vpayModel.Text == ""
			? string.Format("В том числе вознаграждение за электронный сервис: {0:c}", Convert.ToDecimal(vpayModel.Summ, System.Globalization.CultureInfo.InvariantCulture))
			: string.Format("*{0}", vpayModel.Text);
		// PaymentButtonClicked later reads this code to label the annotation.
		_viewModel.PaymentType = paymentType;
	}

    protected override void OnNavigatedFrom(NavigatedFromEventArgs args)
    {
        base.OnNavigatedFrom(args);
        // Pending edits are saved whenever the page is left, whether by going back or by
        // navigating onward.
        _viewModel.SaveChangesCommand.Execute(null);
    }

    /// <summary>
    /// Builds one header cell per group; each group must expose Name and Sum.
    /// </summary>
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
        // The period code passes through the page's converter, which FindResource resolves from
        // the resources added in InitializeComponent.
        periodLabel.SetBinding(Label.TextProperty, new Binding("Name",
            converter: (IValueConverter)FindResource("PeriodCodeToPeriodStringConverter")));
        periodLabel.SetDynamicResource(Label.TextColorProperty, "DarkTertiaryColor");
        // The size is computed once, when each header cell is created.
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

        // A ViewCell wraps the layout, as the grouped ListView requires.
        return new ViewCell { View = layout };
    });

    /// <summary>
    /// Page resources win over application resources; a key missing from both makes the application
    /// indexer throw.
    /// </summary>
    private object FindResource(string key) =>
        Resources.TryGetValue(key, out var value) ? value : Application.Current?.Resources[key];

    /// <summary>
    /// Unlike SetOnScreenSize, this returns the chosen value instead of setting it.
    /// </summary>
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

        /// <summary>
        /// Holds the BindableProperty being set, which the extension inspects.
        /// </summary>
        public object TargetObject { get; }
        public object TargetProperty { get; }

        public object GetService(Type serviceType) =>
            serviceType == typeof(IProvideValueTarget) ? this : null;
    }


    #region INotifyPropertyChanged

    /// <summary>
    /// The new keyword hides the inherited event, so handlers attached through a base-class
    /// reference, including bindings, go to the base event and never see this one.
    /// </summary>
    public new event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;


    #endregion
    #region INotifyPropertyChanging

    /// <summary>
    /// Hides the inherited event in the same way as PropertyChanged above.
    /// </summary>
    public new event System.ComponentModel.PropertyChangingEventHandler? PropertyChanging;

    #endregion

    #region Templates

    /// <summary>
    /// Static because it uses no page state, unlike the header template, which calls FindResource.
    /// Each item must expose ServName, Summ and Fine.
    /// </summary>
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

        // The 180-unit cap keeps long service names from pushing into the sum column.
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
        // The fine uses the same two-decimal currency format as the sum.
        fineLabel.SetBinding(Label.TextProperty, new Binding("Fine", stringFormat: "{0:c2}"));
        grid.Children.Add(fineLabel);

        // The grid is wrapped in a ViewCell because list-style templates must produce a Cell, not
        // a bare view.
        return new ViewCell { View = grid };
    });

    #endregion
}
