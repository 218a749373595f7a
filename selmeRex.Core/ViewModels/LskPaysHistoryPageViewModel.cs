/*
 * Loads one account's payment history when the page first receives its parameters, and exposes it
 * together with a text state the page can bind to. The load runs on a background task, so the
 * method returns at once with the state Loading and later sets Empty, Success or Error. The year
 * setters keep each bound between 2021 and the current year.
 */
using selmeRex.Core.Exceptions;
using selmeRex.Core.Helpers;
using selmeRex.Core.Interfaces.Repositories;
using selmeRex.Core.Interfaces.Services;
using selmeRex.Core.Interfaces.ViewModels;
using selmeRex.Core.Models;
using selmeRex.Core.ViewModels.Parameters;
using System.Collections.ObjectModel;

namespace selmeRex.Core.ViewModels;

public class LskPaysHistoryPageViewModel : BasePageViewModel, ILskPaysHistoryPageViewModel
{
    #region Fields

    private readonly IRestService restService;
    private ObservableCollection<PayHistoryModel> paysHistoryModels;
    /// <summary>
    /// Both year fields hold 0 until they are assigned through their properties.
    /// </summary>
    private int toYear;
    private int fromYear;

    #endregion

    #region Properties

    public string PaysHistoryCurrentState
    {
        get => paysHistoryCurrentState;
        set
        {
            paysHistoryCurrentState = value;
            OnPropertyChanged(nameof(PaysHistoryCurrentState));
        }
    }

    public ObservableCollection<PayHistoryModel> PaysHistoryModels
    {
        get => paysHistoryModels;
        set
        {
            paysHistoryModels = value;
            OnPropertyChanged(nameof(PaysHistoryModels));
        }
    }

    public int FromYear
    {
        get => fromYear;
        set
        {
			// The range is inclusive, from 2021 to DateTime.Now.Year. For example, 2020 throws and
			// leaves the stored year unchanged.
			if (value < 2021 || value > DateTime.Now.Year)
				throw new ArgumentOutOfRangeException();
			fromYear = value;
			OnPropertyChanged(nameof(FromYear));
		}
    }

    public int ToYear
    {
        get => toYear;
        set
        {
			if (value < 2021 || value > DateTime.Now.Year)
				throw new ArgumentOutOfRangeException();
			toYear = value;
			OnPropertyChanged(nameof(ToYear));
		}
    } 

    #endregion

    #region Constructors
    public LskPaysHistoryPageViewModel(IRestService restService, INavigationService navigationService)
    {
        this.restService = restService;
    }

    #endregion

    private string paysHistoryCurrentState = "Loading";

    #region Methods

    public override void OnApplyFirstParameters(IParameters parameters)
    {
        base.OnApplyFirstParameters(parameters);

        // Any other parameter type leaves the state and the collection as they were.
        if (parameters is not LskPageParameters lskParameters)
        { 
            return;
        }

        PaysHistoryCurrentState = "Loading";

        Task.Run(async () =>
        {
            try
            {
                // A null result makes the Count check below throw, which the catch turns into
                // Error.
                PaysHistoryModels = await restService.GetPaysHistory(lskParameters.lskId);

                if (PaysHistoryModels.Count == 0)
                {
                    PaysHistoryCurrentState = "Empty";
                }
                else
                {
                    PaysHistoryCurrentState = "Success";
				}

                // The grid is a UI control, so the collapse is queued on the main thread. An
                // exception there happens later and this catch does not see it.
                Device.BeginInvokeOnMainThread(() => Exchange.Data.PaysHistoryDataGridView.CollapseAllGroups(true));
            }
            catch (Exception)
            {
                // Например, пропала связь: показывается ошибка, а не бесконечная загрузка
                PaysHistoryCurrentState = "Error";
            }
        });
    }
    #endregion
}
