/*
 * Wraps one lskId string as an IParameters record value.
 */
using selmeRex.Core.Interfaces.ViewModels;

namespace selmeRex.Core.ViewModels.Parameters
{
    public record LskPageParameters(string lskId) : IParameters
    {
        public string lskId { get; init; } = lskId;
    }
}
