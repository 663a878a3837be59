/*
 * Finds Anchor2 matches for a container, returning either all matches or only the best one. Each
 * form exists as a synchronous method and as an asynchronous method that takes a cancellation
 * token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Shared.Anchor2
{
    internal interface IAnchor2Service
    {
        IEnumerable<Anchor2Match> GetMatches(IAnchor2Container container);

        Anchor2Match GetBestMatch(IAnchor2Container container);

        Task<IEnumerable<Anchor2Match>> GetMatchesAsync(IAnchor2Container container, CancellationToken token);

        Task<Anchor2Match> GetBestMatchAsync(IAnchor2Container container, CancellationToken token);
    }
}
