/*
 * Loads debts and meter counts for an account on first navigation, giving each section its own
 * state string. A background task fetches both lists in sequence and sets each state to Empty or
 * Success by its item count. It then collapses the groups of two data grids held in Exchange.Data
 * on the main thread. Any exception marks both sections Error.
 */
using System.Collections.ObjectModel;
using selmeRex.Core.Helpers;
using selmeRex.Core.Interfaces.Services;
using selmeRex.Core.Interfaces.ViewModels;
using selmeRex.Core.Models;
using selmeRex.Core.ViewModels.Parameters;

namespace selmeRex.Core.ViewModels
{
    public class LskBillsPageViewModel : BasePageViewModel, ILskBillsPageViewModel
    {
        string debtsCurrentState = "Loading";
        public string DebtsCurrentState
        {
            get => debtsCurrentState;
            set
            {
                debtsCurrentState = value;
                OnPropertyChanged();
            }
        }

        string countsCurrentState = "Loading";
        public string CountsCurrentState
        {
            get => countsCurrentState;
            set
            {
                countsCurrentState = value;
                OnPropertyChanged();
            }
        }

        ObservableCollection<DebtModel> debtsModels;
        public ObservableCollection<DebtModel> DebtsModels
        {
            get => debtsModels;
            set
            {
                debtsModels = value;
                OnPropertyChanged();
            }
        }

        ObservableCollection<CountModel> countsModels;
        public ObservableCollection<CountModel> CountsModels
        {
            get => countsModels;
            set
            {
                countsModels = value;
                OnPropertyChanged();
            }
        }

        readonly IRestService restService;

        public LskBillsPageViewModel(IRestService restService, INavigationService navigationService)
        {
            this.restService = restService;
        }

        public override void OnApplyFirstParameters(IParameters parameters)
        {
            base.OnApplyFirstParameters(parameters);

            if (parameters is not LskPageParameters lskParameters)
                return;

            // Both states return to Loading before the request, so a repeated call shows progress
            // again.
            DebtsCurrentState = "Loading";
            CountsCurrentState = "Loading";

            // The task is not awaited, so the method returns at once and the properties are set
            // from a pool thread.
            _ = Task.Run(async () =>
            {
                try
                {
                    DebtsModels = await restService.GetDebts(lskParameters.lskId);
                    // Counts are requested only after the debts arrive. If the debts request
                    // throws, counts are never fetched and both states become Error.
                    CountsModels = await restService.GetCounts(lskParameters.lskId);

                    if (DebtsModels.Count == 0)
                    {
                        DebtsCurrentState = "Empty";
                    }
                    else
                    {
                        DebtsCurrentState = "Success";
                    }

                    if (CountsModels.Count == 0)
                    {
                        CountsCurrentState = "Empty";
                    }
                    else
                    {
                        CountsCurrentState = "Success";
                    }

                    // Collapsing grid groups touches UI controls, so it is posted to the main
                    // thread, after both collections have been assigned.
                    Microsoft.Maui.Controls.Device.BeginInvokeOnMainThread(() =>
                    {
                        Exchange.Data.DebtsDataGridView.CollapseAllGroups(true);
                        Exchange.Data.CountsDataGridView.CollapseAllGroups(true);
                    });
                }
                catch (Exception)
                {
                    // Ошибка запроса (например, нет связи) показывается, а не бесконечная загрузка
                    DebtsCurrentState = "Error";
                    // Both states become Error together, even when the debts already loaded and
                    // only the counts request failed.
                    CountsCurrentState = "Error";
                }
            });  
        }
    }
}
