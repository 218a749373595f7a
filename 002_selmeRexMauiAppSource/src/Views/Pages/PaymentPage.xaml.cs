using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using selmeRex.Core.Interfaces.Services;
using selmeRex.Core.Models;
using selmeRex.Core.SettingsStorage;
using selmeRex.Maui.AppSource.ViewModels;

namespace selmeRex.Maui.AppSource.Views.Pages;

public partial class PaymentPage : BaseContentPage
{
    private IRestService _rest;

    public ObservableCollection<PayDebtModel> PayDebtModels { get; set; }

    private PaymentPageViewModel viewModel;

    private List<PayDebtModel> selectedDebts;
    private double sum;
    private int checkedCount;

    private List<string> periodsList = new List<string>();
    private List<string> extsList = new List<string>();
    private string[] periods;
    private string[] exts;

    public PaymentPage(INavigationService navigationService) : base(navigationService)
    {
        _rest = SettingsApp.App_RestService;

        InitializeComponent();
        viewModel = new PaymentPageViewModel();
    }

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        base.OnNavigatedTo(args);

        viewModel.GetPayDebt();
        BindingContext = viewModel;

        PayDebtSumEntry.Text = "0.00";
        PayDebtSumEntry.Unfocus();

        sum = 0;
    }

    protected override void OnSafeAreaChanged(Thickness safeArea)
    {
        Padding = new Thickness(safeArea.Left, safeArea.Top, safeArea.Right, 0);
        rootGrid.Padding = new Thickness(0, 0, 0, safeArea.Bottom + 70 - 1);
    }

    private void MenuBackButtonClicked(object sender, EventArgs e)
    {
        navigationService.GoTo(PageType.MainPage, null);
    }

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
                ++checkedCount;
                foreach (var debt in selectedDebts)
                {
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


            PayDebtSumEntry.Text = Math.Abs(Math.Round((decimal)sum, 2)).ToString();
        }
    }

    private async void PrepayTapped(object sender, EventArgs e)
    {
        periods = periodsList.Distinct().ToArray();
        exts = extsList.Distinct().ToArray();
        var sum = Math.Abs(Math.Round((decimal)Convert.ToDouble(PayDebtSumEntry.Text), 2)).ToString().Replace(",", ".");
        if (checkedCount == 0)
            return;

        if ((Convert.ToDouble(PayDebtSumEntry.Text) < 10) || (Convert.ToDouble(PayDebtSumEntry.Text) > 15000))
        {
            return;
        }

        await Task.Run(async () =>
        {
            var NewPayDebtModels = await _rest.SetPrepay(sum, periods, exts);
            PayDebtModels = NewPayDebtModels;
        });

        await Navigation.PushModalAsync(new PrepayPage(PayDebtModels, sum, periods, exts));
    }
}
