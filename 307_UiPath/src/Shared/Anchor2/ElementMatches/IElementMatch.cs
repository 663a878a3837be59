/*
 * A matched region together with its score and its priority, both stored as doubles.
 */
using System.Drawing;

namespace UiPath.Shared.Anchor2.ElementMatches
{
    internal interface IElementMatch
    {
        Rectangle Region { get; }
        double Score { get; }

        double Priority { get; }
    }
}
