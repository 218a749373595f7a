/*
 * Wraps one CounterModel as an IParameters record value, which is read back through
 * currentCounter.
 */
using selmeRex.Core.Interfaces.ViewModels;
using selmeRex.Core.Models;

namespace selmeRex.Core.ViewModels.Parameters
{
    public record CounterPageParameters(CounterModel currentCounter) : IParameters
    {
        public CounterModel currentCounter { get; init; } = currentCounter;
    }
}
