/*
 * Groups a target, a step and the element matches found for them. Both type parameters are
 * covariant, because they only appear as outputs.
 */
using System.Collections.Generic;

namespace UiPath.Shared.Anchor2.ElementMatches
{
    internal interface ITargetStepMatches<out T, out TK>
    {
        TK Step { get; }
        T Target { get; }
        IReadOnlyCollection<IElementMatch> Matches { get; }
    }
}
