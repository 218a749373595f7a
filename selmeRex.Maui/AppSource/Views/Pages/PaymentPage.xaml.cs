/*
 * Builds the payment page in code and lets the user pick debts to pay, then request a prepayment.
 * InitializeContent replaces the XAML content with a three-row layout: a state container bound to
 * PaymentCurrentState, a sum entry and a Next button, with an app bar drawn over the top. Ticking
 * a group's checkbox adds or removes that group's detailed debts in the running sum, the period
 * and external key lists and checkedCount. PrepayTapped then checks the amount, sends the distinct
 * periods and external keys to the REST service on a pool thread, and opens PrepayPage modally
 * with the result.
 */
using selmeRex.Maui.AppSource.Converters;
using CommunityToolkit.Maui.Layouts;
using SimpleToolkit.Core;
using Microsoft.Maui.Controls.Shapes;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using selmeRex.Core.Interfaces.Services;
using selmeRex.Core.Models;
using selmeRex.Core.SettingsStorage;
using selmeRex.Maui.AppSource.ViewModels;

namespace selmeRex.Maui.AppSource.Views.Pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PaymentPage : BaseContentPage
{
    private Grid rootGrid;
    private Entry PayDebtSumEntry;
    private Grid appBar;
    private Border menuButtonBorder;

    /// <summary>
    /// Looks the key up in the application's resources and casts it. A missing key or a value of
    /// another type throws, and a null Application.Current fails the lookup.
    /// </summary>
    private static T AppResource<T>(string key) => (T)Application.Current!.Resources[key];

    /// <summary>
    /// Must run only once per page instance, because Resources.Add throws on a key already present.
    /// It replaces whatever Content InitializeComponent set.
    /// </summary>
    private void InitializeContent()
    {
        Title = "PaymentPage";
        Background = AppResource<Brush>("DarkSecondaryBrush");
        // This context stays in place only until OnNavigatedTo assigns the page's own viewModel
        // field.
        BindingContext = new PaymentPageViewModel();

        // Both label styles take their color resource objects once, when the page is built, so
        // replacing those resources later does not reach these styles.
        var detailLabelStyle = new Style(typeof(Label));
        detailLabelStyle.Setters.Add(new Setter { Property = Label.TextTransformProperty, Value = TextTransform.Uppercase });
        detailLabelStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "TenorSans" });
        detailLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 12d });
        detailLabelStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
        detailLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = AppResource<object>("DarkTertiaryColor") });
        Resources.Add("DetailLabelStyle", detailLabelStyle);

        var detailContentLabelStyle = new Style(typeof(Label));
        detailContentLabelStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "RalewayRegular" });
        detailContentLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 12d });
        detailContentLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = AppResource<object>("TertiaryColor") });
        Resources.Add("DetailContentLabelStyle", detailContentLabelStyle);

        Resources.Add("PeriodCodeToPeriodStringConverter", new PeriodCodeToPeriodStringConverter());
        Resources.Add("PeriodStringToKeyConverter", new PeriodStringToKeyConverter());
        Resources.Add("ExternalPeriodCodeToStringConverter", new ExternalPeriodCodeToStringConverter());
        Resources.Add("SumToSumFineConverter", new SumToSumFineConverter());
        Resources.Add("PeriodToUkConverter", new PeriodToUkConverter());
        Resources.Add("PeriodToDogovorConverter", new PeriodToDogovorConverter());

        // AppBarHeight becomes the top margin of the loading and success views, so their content
        // starts below the app bar that overlays the top of rootGrid.
        double appBarHeight = AppResource<double>("AppBarHeight");

        rootGrid = new Grid
        {
            StyleId = "rootGrid",
            RowDefinitions =
            {
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)
            }
        };

        var stateGrid = new Grid
        {
            VerticalOptions = LayoutOptions.Start,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Star),
                new RowDefinition(new GridLength(60))
            }
        };
        // StateContainer shows the child whose StateKey equals the bound value: Loading, Success,
        // Empty or Error.
        stateGrid.SetBinding(StateContainer.CurrentStateProperty, "PaymentCurrentState");

        // Loading state
        var loadingLayout = new StackLayout
        {
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            VerticalOptions = LayoutOptions.Center,
            Spacing = 10,
            Padding = new Thickness(0),
            BackgroundColor = Colors.Transparent,
            Margin = new Thickness(0, appBarHeight, 0, 0)
        };
        loadingLayout.SetValue(StateView.StateKeyProperty, "Loading");

        var loadingIndicator = new ActivityIndicator
        {
            HeightRequest = 25,
            WidthRequest = 25,
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            VerticalOptions = LayoutOptions.CenterAndExpand,
            IsRunning = true
        };
        loadingIndicator.SetDynamicResource(ActivityIndicator.ColorProperty, "PrimaryColor");
        loadingLayout.Children.Add(loadingIndicator);

        var loadingLabel = new Label
        {
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            HorizontalTextAlignment = TextAlignment.Center,
            Text = "Loading..."
        };
        loadingLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
        loadingLayout.Children.Add(loadingLabel);

        StateContainer.GetStateViews(stateGrid).Add(loadingLayout);

        // Success state
        var successGrid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto)
            }
        };
        Grid.SetRow(successGrid, 0);
        successGrid.SetValue(StateView.StateKeyProperty, "Success");

        var payDebtCollectionView = new CollectionView
        {
            SelectionMode = SelectionMode.None,
            Margin = new Thickness(10, appBarHeight, 10, 0),
            ItemsLayout = new GridItemsLayout(ItemsLayoutOrientation.Vertical)
            {
                HorizontalItemSpacing = 10,
                Span = 1,
                VerticalItemSpacing = 0
            },
            ItemTemplate = new DataTemplate(CreatePayDebtItemView)
        };
        Grid.SetRow(payDebtCollectionView, 0);
        // Each group in PayDebtModelsGrouped becomes one item, built from the PayDebtItemTemplate
        // resource.
        payDebtCollectionView.SetBinding(ItemsView.ItemsSourceProperty, "PayDebtModelsGrouped");
        successGrid.Children.Add(payDebtCollectionView);

        StateContainer.GetStateViews(stateGrid).Add(successGrid);

        // Empty state
        var emptyLayout = new StackLayout
        {
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            VerticalOptions = LayoutOptions.StartAndExpand,
            Spacing = 10,
            Padding = new Thickness(0)
        };
        emptyLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "Black");
        emptyLayout.SetValue(StateView.StateKeyProperty, "Empty");

        var emptyLabel = new Label
        {
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            VerticalOptions = LayoutOptions.CenterAndExpand,
            Text = "Empty"
        };
        emptyLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
        emptyLayout.Children.Add(emptyLabel);

        StateContainer.GetStateViews(stateGrid).Add(emptyLayout);

        var errorLabel = new Label
        {
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            VerticalOptions = LayoutOptions.CenterAndExpand,
            HorizontalTextAlignment = TextAlignment.Center,
            Text = "Не удалось загрузить данные. Проверьте подключение к Интернету и повторите попытку."
        };
        errorLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
        errorLabel.SetValue(StateView.StateKeyProperty, "Error");
        StateContainer.GetStateViews(stateGrid).Add(errorLabel);

        rootGrid.Children.Add(stateGrid);

        // Sum input
        var sumLayout = new VerticalStackLayout
        {
            VerticalOptions = LayoutOptions.End
        };
        Grid.SetRow(sumLayout, 1);

        var sumRow = new HorizontalStackLayout
        {
            HorizontalOptions = LayoutOptions.End,
            Margin = new Thickness(0, 20, 20, 0)
        };

        sumRow.Children.Add(new Label
        {
            Style = detailLabelStyle,
            Text = "Я хочу оплатить(₽): "
        });

        var sumBorder = new Border
        {
            HeightRequest = 40,
            WidthRequest = 100,
            Background = Brush.Transparent,
            StrokeThickness = 2,
            StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(6) }
        };
        sumBorder.SetDynamicResource(Border.StrokeProperty, "PrimaryColor");

        // Starts at 0.00 (the decimal separator follows the current culture).
        // PayDebtCheckedChanged overwrites it with the running total, and the user may also type
        // any other amount.
        PayDebtSumEntry = new Entry
        {
            StyleId = "PayDebtSumEntry",
            Margin = new Thickness(5, 0, 0, 0),
            Keyboard = Keyboard.Numeric,
            Text = string.Format("{0:0.00}", 0)
        };
        PayDebtSumEntry.SetDynamicResource(Entry.TextColorProperty, "TertiaryColor");
        sumBorder.Content = PayDebtSumEntry;

        sumRow.Children.Add(sumBorder);
        sumLayout.Children.Add(sumRow);
        rootGrid.Children.Add(sumLayout);

        // Next button
        var nextButtonBorder = new Border
        {
            Style = AppResource<Style>("RectButtonBorderStyle"),
            Margin = new Thickness(20, 20, 20, 0),
            VerticalOptions = LayoutOptions.Start
        };
        Grid.SetRow(nextButtonBorder, 2);

        var nextButton = new ContentButton
        {
            Style = AppResource<Style>("RectContentButtonStyle")
        };
        nextButton.Clicked += PrepayTapped;

        var nextButtonContent = new HorizontalStackLayout
        {
            HorizontalOptions = LayoutOptions.Center,
            Spacing = 10
        };
        nextButtonContent.Children.Add(new Label
        {
            Text = "Далее",
            Style = AppResource<Style>("RectButtonLabelStyle")
        });
        nextButtonContent.Children.Add(new Icon
        {
            Source = ImageSource.FromFile("common_icons_icon_arrowright.svg"),
            TintColor = Colors.White,
            HeightRequest = 20,
            WidthRequest = 20,
            Margin = new Thickness(0, 0, 0, -2)
        });

        nextButton.Content = nextButtonContent;
        nextButtonBorder.Content = nextButton;
        // appBar is added last and, having no row set, sits in row 0, so it draws above the state
        // views it overlaps.
        rootGrid.Children.Add(nextButtonBorder);

        // App bar
        appBar = new Grid
        {
            StyleId = "appBar",
            VerticalOptions = LayoutOptions.Start,
            HeightRequest = appBarHeight
        };
        // A headless layout has no native view of its own, and its children are placed directly in
        // the parent.
        CompressedLayout.SetIsHeadless(appBar, true);

        menuButtonBorder = new Border
        {
            StyleId = "menuButtonBorder",
            Style = AppResource<Style>("AppBarButtonBorderStyle"),
            InputTransparent = false
        };

        var backButton = new ContentButton
        {
            InputTransparent = false
        };
        backButton.Clicked += MenuBackButtonClicked;

        backButton.Content = new Icon
        {
            Source = ImageSource.FromFile("common_icons_icon_back.png"),
            Style = AppResource<Style>("AppBarButtonIconStyle")
        };

        menuButtonBorder.Content = backButton;
        appBar.Children.Add(menuButtonBorder);
        rootGrid.Children.Add(appBar);

        Content = rootGrid;
    }

    /// <summary>
    /// Taken from SettingsApp in the constructor and used only by PrepayTapped.
    /// </summary>
    private IRestService _rest;

    /// <summary>
    /// Holds the last SetPrepay result, which is assigned from the pool thread inside PrepayTapped.
    /// </summary>
    public ObservableCollection<PayDebtModel> PayDebtModels { get; set; }

    private PaymentPageViewModel viewModel;

    private List<PayDebtModel> selectedDebts;
    private double sum;
    private int checkedCount;

    /// <summary>
    /// Running lists of keys for the ticked groups. The periods and exts arrays hold their distinct
    /// copies, made when Next is tapped.
    /// </summary>
    private List<string> periodsList = new List<string>();
    private List<string> extsList = new List<string>();
    private string[] periods;
    private string[] exts;

    public PaymentPage(INavigationService navigationService) : base(navigationService)
    {
        _rest = SettingsApp.App_RestService;

        // InitializeComponent runs before InitializeContent so that XAML resources such as
        // PayDebtItemTemplate are loaded before the code-built list creates items from them.
        InitializeComponent();
        InitializeContent();
        viewModel = new PaymentPageViewModel();
    }

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        base.OnNavigatedTo(args);

        // Each arrival reloads the debts, rebinds the page to viewModel, and resets the entry to
        // 0.00 and the running sum to 0.
        viewModel.GetPayDebt();
        BindingContext = viewModel;

        PayDebtSumEntry.Text = string.Format("{0:0.00}", 0);
        PayDebtSumEntry.Unfocus();

        sum = 0;
    }

    protected override void OnSafeAreaChanged(Thickness safeArea)
    {
        Padding = new Thickness(safeArea.Left, safeArea.Top, safeArea.Right, 0);
        // The bottom padding is the safe inset plus 69; for example, an inset of 34 gives 103.
        rootGrid.Padding = new Thickness(0, 0, 0, safeArea.Bottom + 70 - 1);
    }

    private void MenuBackButtonClicked(object sender, EventArgs e)
    {
        // The back button goes to the main menu rather than popping the navigation stack.
        navigationService.GoTo(PageType.MainMenuPage, null);
    }

    /// <summary>
    /// ClassId names the group. Six digits select detailed debts by Period, any other non-empty
    /// value selects them by OrgName, and an empty ClassId changes nothing. Ticking adds each
    /// selected debt's Sum to sum and its key to a list. Unticking subtracts the sums and removes
    /// one occurrence of each key, so the lists may hold duplicates that PrepayTapped later drops
    /// with Distinct.
    /// </summary>
    private void PayDebtCheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        var checkBox = sender as CheckBox;

        bool isOrg = false;

        Regex regex = new Regex(@"^\d\d\d\d\d\d$", RegexOptions.IgnoreCase);
        if (checkBox.ClassId != "" && regex.IsMatch(checkBox.ClassId))
        {
            isOrg = false;
        }

        if (checkBox.ClassId != "" && !(regex.IsMatch(checkBox.ClassId)))
        {
            isOrg = true;
        }

        if (checkBox.ClassId != "")
        {
            if (!isOrg)
            {
                selectedDebts = viewModel.PayDebtModelsDetailed.Where(s => s.Period == checkBox.ClassId).ToList();
            }
            else
            {
                selectedDebts = viewModel.PayDebtModelsDetailed.Where(s => s.OrgName == checkBox.ClassId).ToList();
            }

            if (checkBox.IsChecked)
            {
                // checkedCount counts ticked groups, and PrepayTapped refuses to go on while it is
                // 0.
                ++checkedCount;
                foreach (var debt in selectedDebts)
                {
                    // Debts whose Period is 999999 are kept by Serv and Dogovor joined with an
                    // underscore, so Serv 5 and Dogovor 12 give 5_12. All other debts are kept by
                    // their Period.
                    if (debt.Period == "999999")
                    {
                        extsList.Add(debt.Serv + "_" + debt.Dogovor);
                    }
                    if (debt.Period != "999999")
                    {
                        periodsList.Add(debt.Period);
                    }
                    sum += debt.Sum;
                }
            }
            else
            {
                // Remove takes out only the first equal key and does nothing when none is left.
                --checkedCount;
                foreach (var debt in selectedDebts)
                {
                    if (debt.Period == "999999")
                    {
                        extsList.Remove(debt.Serv + "_" + debt.Dogovor);
                    }
                    if (debt.Period != "999999")
                    {
                        periodsList.Remove(debt.Period);
                    }
                    sum -= debt.Sum;
                }
            }


            // The entry shows the absolute total rounded to two places. For example, ticking
            // groups of 150.25 and 49.75 shows 200, and unticking the second leaves 150.25.
            PayDebtSumEntry.Text = Math.Abs(Math.Round((decimal)sum, 2)).ToString();
        }
    }

    private async void PrepayTapped(object sender, EventArgs e)
    {
        // Distinct drops the repeats that several ticked groups sharing a period or external key
        // leave in the lists.
        periods = periodsList.Distinct().ToArray();
        exts = extsList.Distinct().ToArray();
        // A sum that is not a number counts as 0 and is refused below like any sum under 10.
        double.TryParse(PayDebtSumEntry.Text, out var amount);
        // The amount sent is the absolute value rounded to two places, with a dot as separator.
        // For example, 1234,5 typed under a comma culture parses to 1234.5 and is sent as 1234.5.
        var sum = Math.Abs(Math.Round((decimal)amount, 2)).ToString().Replace(",", ".");
        // Only amounts from 10 to 15000 inclusive go on. With no ticked group, or with any other
        // amount, the tap does nothing and shows no message.
        if (checkedCount == 0)
            return;

        if ((amount < 10) || (amount > 15000))
        {
            return;
        }

        // SetPrepay runs on a pool thread. Its result is stored in PayDebtModels and handed to
        // PrepayPage along with the same sum, periods and external keys.
        await Task.Run(async () =>
        {
            PayDebtModels = await _rest.SetPrepay(sum, periods, exts);
        });

        await Navigation.PushModalAsync(new PrepayPage(PayDebtModels, sum, periods, exts));
    }

    /// <summary>
    /// Создаёт элемент списка (группа долгов с флажком) по шаблону из PaymentPage.xaml
    /// </summary>
    private object CreatePayDebtItemView() => ((DataTemplate)Resources["PayDebtItemTemplate"]).CreateContent();
}
