/*
 * Shows the meter counters for an account and tracks which one is selected. On first navigation,
 * or through ReloadCounters, a background task fetches counter readings from the REST service and
 * takes the account's counter list from the counters service. It then selects the first counter
 * and fills Volumes and NewVolumes with each reading keyed by counter id. CurrentCounter and
 * CurrentCounterIndex stay in step, because setting either one updates the other's field and
 * raises notifications for both. CounterCommand selects a counter by index, or opens the counter
 * page when the already selected index is tapped again.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using selmeRex.Core.Interfaces.Services;
using selmeRex.Core.Interfaces.ViewModels;
using selmeRex.Core.Models;
using selmeRex.Core.ViewModels.Parameters;

namespace selmeRex.Core.ViewModels
{
    public class LskCountersPageViewModel : BasePageViewModel, ILskCountersPageViewModel
    {
        ObservableCollection<CounterModel> counterModels;
        public ObservableCollection<CounterModel> CounterModels
        {
            get => counterModels;
            set
            {
                counterModels = value;
                OnPropertyChanged();
            }
        }

        IList<CounterModel> currentLskCounters;
        public IList<CounterModel> CurrentLskCounters
        {
            get => currentLskCounters;
            set
            {
                currentLskCounters = value;
                OnPropertyChanged();
            }
        }

        CounterModel currentCounter;
        public CounterModel CurrentCounter
        {
            get => currentCounter;
            set
            {
                currentCounter = value;
                // Writes the field rather than the property, so the index setter is not called
                // back. A counter absent from CurrentLskCounters gives index -1. This requires
                // CurrentLskCounters to be set first.
                currentCounterIndex = CurrentLskCounters.IndexOf(value);
                OnPropertyChanged();
                OnPropertyChanged(nameof(CurrentCounterIndex));
            }
        }

        int currentCounterIndex;
        public int CurrentCounterIndex
        {
            get => currentCounterIndex;
            set
            {
                currentCounterIndex = value;
                // ElementAtOrDefault gives null for an out-of-range index instead of throwing; for
                // example, index 5 on a three-item list gives null.
                currentCounter = CurrentLskCounters.ElementAtOrDefault(currentCounterIndex);

                OnPropertyChanged();
                OnPropertyChanged(nameof(CurrentCounter));
            }
        }

        /// <summary>
        /// Keyed by Counter_id. Dictionary Add throws on a duplicate key, so both dictionaries are
        /// cleared before each load and start with identical readings.
        /// </summary>
        Dictionary<string, string> volumes;
        public Dictionary<string, string> Volumes
        {
            get => volumes;
            set
            {
                volumes = value;
                OnPropertyChanged();
            }
        }

        Dictionary<string, string> newVolumes;
        public Dictionary<string, string> NewVolumes
        {
            get => newVolumes;
            set
            {
                newVolumes = value;
                OnPropertyChanged();
            }
        }

        readonly IRestService restService;
        readonly ICountersService countersService;

        public ICommand CounterCommand { get; init; }
        public ICommand SendCountersCommand { get; init; }
        /// <summary>
        /// Kept so that ReloadCounters can repeat the load for the same account.
        /// </summary>
        public IParameters parametersModel;

        public LskCountersPageViewModel(IRestService restService, ICountersService countersService, INavigationService navigationService)
        {
            this.restService = restService;
            this.countersService = countersService;

            Volumes = new Dictionary<string, string>();
            NewVolumes = new Dictionary<string, string>();

            // The command parameter must be a boxed int. For example, with index 2 selected,
            // tapping 2 navigates to the counter page with that counter, while tapping 0 only
            // moves the selection.
            CounterCommand = new RelayCommand((parameter) =>
            {
                int index = (int)parameter;
                if (index == CurrentCounterIndex)
                {
                    navigationService.GoTo(PageType.CounterPage, new CounterPageParameters(CurrentCounter));
                    return;
                }
                CurrentCounterIndex = index;
            });
        }
        
        public override void OnApplyFirstParameters(IParameters parameters)
        {
            base.OnApplyFirstParameters(parameters);

            // Stored before the type check, so ReloadCounters also receives parameters of other
            // types and then does nothing.
            parametersModel = parameters;

            if (parameters is not LskPageParameters lskParameters)
                return;

            // Cleared in place rather than replaced, so the same dictionary instances stay bound.
            // Dictionary raises no change notification for the clear or for the later additions.
            Volumes.Clear();
            NewVolumes.Clear();

            // The task is not awaited, so the dictionaries are filled from a pool thread after the
            // method returns.
            _ = Task.Run(async () =>
            {
                CounterModels = await restService.GetCounters(lskParameters.lskId);
                CurrentLskCounters = countersService.GetCountersForLsk(lskParameters.lskId);
                // Selects the account's first counter, or null when the list is empty.
                CurrentCounter = currentLskCounters?.FirstOrDefault();

                foreach (var item in CounterModels)
                {
                    Volumes.Add(item.Counter_id, item.Counter.ToString());
                    NewVolumes.Add(item.Counter_id, item.Counter.ToString());
                }
            });  
        }

        /// <summary>
        /// Repeats the first-load steps for the last account passed in. Without an earlier
        /// LskPageParameters it returns without doing anything.
        /// </summary>
        public void ReloadCounters()
        {
            if (parametersModel is not LskPageParameters lskParameters)
                return;

            Volumes.Clear();
            NewVolumes.Clear();

            _ = Task.Run(async () =>
            {
                CounterModels = await restService.GetCounters(lskParameters.lskId);
                CurrentLskCounters = countersService.GetCountersForLsk(lskParameters.lskId);
                CurrentCounter = currentLskCounters?.FirstOrDefault();

                foreach (var item in CounterModels)
                {
                    Volumes.Add(item.Counter_id, item.Counter.ToString());
                    NewVolumes.Add(item.Counter_id, item.Counter.ToString());
                }
            });  
        }
    }
}
