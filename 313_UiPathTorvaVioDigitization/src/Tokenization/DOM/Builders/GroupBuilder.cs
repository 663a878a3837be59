/*
 * Turns each column section into a LineGroupSection with the same column layout. Each column's
 * lines are first split into runs of similar font by LinesByProperties, and each run is then split
 * at large vertical gaps by LinesBySpacing. The resulting groups are concatenated in order for
 * each column.
 */
using System.Collections.Immutable;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.Builders
{
    internal static class GroupBuilder
    {
        public static ImmutableArray<LineGroupSection> BuildGroups(ImmutableArray<LineSection> sections)
        {
            return ImmutableArray.CreateRange(sections, BuildGroupSection);
        }

        private static LineGroupSection BuildGroupSection(LineSection section)
        {
            return new LineGroupSection(ImmutableArray.CreateRange(section.Columns, c => BuildGroups(c.BuildLinesArray())));
        }

        /// <summary>
        /// The lines come from a LineSection.Column, whose constructor always adds one segment, so
        /// GroupByProperties gets at least one line.
        /// </summary>
        private static LineGroupSection.Column BuildGroups(ImmutableArray<Line> lines)
        {
            var groups = LinesByProperties.GroupByProperties(lines);

            var result = ImmutableArray.CreateBuilder<LineGroup>();
            foreach (var lineGroup in groups)
            {
                var newGroups = LinesBySpacing.GroupByVerticalSpacing(lineGroup.Lines);
                result.AddRange(newGroups);
            }

            return new LineGroupSection.Column(result.ToImmutable());
        }
    }
}
