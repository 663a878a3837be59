/*
 * Describes where a target rectangle lies relative to an anchor rectangle, converting both to Area
 * and using one shared option set: all four directions, the default thresholds, and responsiveness
 * turned off.
 */
using System.Drawing;
using UiPath.Shared.Anchor2;

#nullable enable

namespace UiPath.Semantic.Activities.Extensions
{
    internal static class RectangleExtensions
    {
        public static ElementRelationData GetElementRelationData(this Rectangle target, Rectangle anchor)
            => ElementRelationData.Create(s_relationOptions, (Area)target, (Area)anchor);

        private static readonly IRelationOptions s_relationOptions = new RelationOptions
        {
            Factors = PositionFactors.Up | PositionFactors.Right | PositionFactors.Down | PositionFactors.Left,
            Provider = DefaultThresholdProvider.Instance,
            IsResponsiveEnabled = false
        };
    }
}
