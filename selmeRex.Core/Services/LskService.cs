/*
 * Hands account lookups straight to the injected repository, adding no caching, filtering or
 * validation, so results and failures are whatever the repository gives.
 */
using selmeRex.Core.Interfaces.Repositories;
using selmeRex.Core.Interfaces.Services;
using selmeRex.Core.Models;

namespace selmeRex.Core.Services;
public class LskService : ILskService
{
    private readonly ILskRepository lskRepository;

    public LskService(ILskRepository lskRepository)
        => this.lskRepository = lskRepository;

    public IList<Lsk> GetLsks()
        => lskRepository.GetLsks();

    public Lsk GetLsk(string lskId)
        => lskRepository.GetLsk(lskId);
}
