/*
 * Picks potential anchors for a target from a collection of candidates, with support for
 * cancellation. It also reports which search directions apply to a target.
 */
using System.Collections.Generic;
using System.Threading;

namespace UiPath.Shared.Anchor2.AutoAnchor.Contracts
{
    public interface IAutoAnchorService
    {
        IEnumerable<IAutoAnchorElement> GetPotentialAnchors(IAutoAnchorElement target,
            IReadOnlyCollection<IAutoAnchorElement> anchors,
            CancellationToken ct);

        AutoAnchorSearchType GetSearchDirections(IAutoAnchorElement target);
    }
}
