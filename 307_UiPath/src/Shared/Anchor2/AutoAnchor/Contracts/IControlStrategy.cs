/*
 * A strategy tied to a search type value. It filters the given elements down to those it finds for
 * a target.
 */
using System.Collections.Generic;

namespace UiPath.Shared.Anchor2.AutoAnchor.Contracts
{
    internal interface IControlStrategy
    {
        AutoAnchorSearchType SearchType { get; }

        IEnumerable<IAutoAnchorElement> Find(IAutoAnchorElement target, IEnumerable<IAutoAnchorElement> elements);
    }
}
