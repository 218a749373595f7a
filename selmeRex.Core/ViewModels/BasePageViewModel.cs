/*
 * Supplies empty virtual hooks for navigation parameters and for arriving at or leaving a page, so
 * derived page view models override only the hooks they need.
 */
using selmeRex.Core.Interfaces.ViewModels;

namespace selmeRex.Core.ViewModels
{
    public class BasePageViewModel : BaseViewModel, IBasePageViewModel
    {
        public virtual void OnApplyParameters(IParameters parameters) { }
        public virtual void OnApplyFirstParameters(IParameters parameters) { }
        public virtual void OnApplyOtherParameters(IParameters parameters) { }
        public virtual void OnNavigatedTo() { }
        public virtual void OnNavigatedFrom() { }
    }
}
