/*
 * Fetches one account's counters from the REST service, blocking on the task's Result, and returns
 * them copied into a new list.
 */
using selmeRex.Core.Interfaces.Services;
using selmeRex.Core.Models;

namespace selmeRex.Core.Services;
public class CountersService : ICountersService
{
    private readonly IRestService restService;

    public CountersService(IRestService restService)
        => this.restService = restService;

    public IList<CounterModel> GetCountersForLsk(string lskId)
    {
        var counters = restService.GetCounters(lskId)
            .Result;

        // The caller receives a list this service created, not the collection returned by the REST
        // call.
        var countersList = new List<CounterModel>();
        foreach (var counter in counters)
        {
            countersList.Add(counter);
        }

        return countersList;
    }
}
