/*
 * Holds the counter shown on a counter page. It takes that counter from navigation parameters and
 * raises change notification so bindings refresh.
 */
using selmeRex.Core.Interfaces.ViewModels;
using selmeRex.Core.Models;
using selmeRex.Core.ViewModels.Parameters;

namespace selmeRex.Core.ViewModels
{
    public class CounterPageViewModel : BasePageViewModel, ICounterPageViewModel
    {
        CounterModel currentCounter;
        public CounterModel CurrentCounter
        {
            get => currentCounter;
            set
            {
                currentCounter = value;
                OnPropertyChanged();
            }
        }

        public CounterPageViewModel()
        {

        }

        public override void OnApplyParameters(IParameters parameters)
        {
            base.OnApplyParameters(parameters);

            // Any other parameter type leaves CurrentCounter as it was instead of clearing it.
            if (parameters is not CounterPageParameters counterParameters)
                return;

            CurrentCounter = counterParameters.currentCounter;
        }
    }
}
