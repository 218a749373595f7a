/*
 * Loads the current address's payment debts in the background as soon as the view model is
 * created, reports progress through a state string, and exposes the rows both flat and grouped for
 * display.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using selmeRex.Core.Interfaces.Services;
using selmeRex.Core.Interfaces.ViewModels;
using selmeRex.Core.Models;
using selmeRex.Core.SettingsStorage;
using System.Collections.ObjectModel;
using System.Linq;

namespace selmeRex.Maui.AppSource.ViewModels
{
    public partial class PaymentPageViewModel : ObservableObject
    {
        IRestService _rest;
        [ObservableProperty]
        ObservableCollection<PayDebtModel> payDebtModels;
        [ObservableProperty]
        ObservableCollection<Grouping<string, PayDebtModel>> payDebtModelsGrouped;
        [ObservableProperty]
        ObservableCollection<PayDebtModel> payDebtModelsDetailed;
        [ObservableProperty]
        string paymentCurrentState;

        public PaymentPageViewModel()
        {
            _rest = SettingsApp.App_RestService;
            GetPayDebt();
        }
        public void GetPayDebt()
        {
            PaymentCurrentState = "Loading";
            // The request runs on a background task, so the constructor returns with the state
            // still "Loading".
            Task.Run(async () =>
            {
                try
                {
                    PayDebtModels = await _rest.GetPayDebt(SettingsApp.Address_CurrentFlsk);
                    if (this.PayDebtModels.Count == 0)
                    {
                        // Returning here leaves the grouped and detailed collections as they were,
                        // which is null on the first load.
                        PaymentCurrentState = "Empty";
                        return;
                    }
                    PaymentCurrentState = "Success";
                    // Rows with period "999999" are grouped by organization name instead of by
                    // period, and the Serv filter applies only to the period groups, so rows with
                    // periods A, A and "999999" give a group A of two plus one organization group.
                    var periodGroups = PayDebtModels
                    .Where(Model => Model.Period != "999999")
                    .Where(Model => Model.Serv != "233")
                    .GroupBy(Model => Model.Period)
                    .Select(Group => new Grouping<string, PayDebtModel>(Group.Key, Group));
                    var directContractGroups = PayDebtModels
                    .Where(Model => Model.Period == "999999")
                    .GroupBy(Model => Model.OrgName)
                    .Select(Group => new Grouping<string, PayDebtModel>(Group.Key, Group));
                    // Each group is a distinct object, so Union keeps every one, with the period
                    // groups first.
                    PayDebtModelsGrouped = new ObservableCollection<Grouping<string, PayDebtModel>>(periodGroups.Union(directContractGroups).ToList());
                    PayDebtModelsDetailed = PayDebtModels;
                }
                catch (Exception)
                {
                    // A failed request (no network, say) shows the error instead of loading forever.
                    PaymentCurrentState = "Error";
                }
            });
        }
    }

    public class Grouping<K, T> : ObservableCollection<T>
    {
        public K Name { get; private set; }
        public IEnumerable<T> ItemsList { get; private set; }
        /// <summary>
        /// ItemsList keeps the passed sequence, while the collection's items are copied from it at
        /// construction.
        /// </summary>
        public Grouping(K name, IEnumerable<T> items) : base(items) { Name = name; ItemsList = items; }
    }
}
