/*
 * Marks headings in every group of every column of every section, using HeadingDetector. A group
 * detected as a whole heading is flagged. Otherwise the detector may split off heading lines,
 * which become a separate heading group placed before the remaining lines. A column or section is
 * rebuilt only when a heading was found inside it; otherwise the original object stays in place.
 */
using System.Collections.Immutable;
using System.Linq;
using UiPath.TorvaVio.Digitization.Tokenization.DOM.NLP;
using UiPath.TorvaVio.Digitization.Tokenization.Raw;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.Builders
{
    internal static class HeadingBuilder
    {
        public static ImmutableArray<LineGroupSection> BuildHeadings(ImmutableArray<LineGroupSection> lineSections, RawPage page)
        {
            // ToBuilder sizes the builder's capacity to the current count, and items are only
            // replaced, never added, so MoveToImmutable's requirement that capacity equal count
            // holds.
            var result = lineSections.ToBuilder();

            for (int i = 0; i < result.Count; i++)
            {
                var section = result[i];
                if (TryBuildHeadings(section.Columns, page, out var groupSections))
                {
                    result[i] = new LineGroupSection(groupSections);
                }
            }

            return result.MoveToImmutable();
        }

        private static bool TryBuildHeadings(
            ImmutableArray<LineGroupSection.Column> columns,
            RawPage page,
            out ImmutableArray<LineGroupSection.Column> result)
        {
            bool headingFound = false;
            var builder = columns.ToBuilder();
            for (int i = 0; i < builder.Count; i++)
            {
                var column = builder[i];
                if (TryBuildHeadings(column.LineGroups, page, out var groups))
                {
                    builder[i] = new LineGroupSection.Column(groups);
                    headingFound = true;
                }
            }

            result = builder.MoveToImmutable();
            return headingFound;
        }

        /// <summary>
        /// Reports true if any group was flagged as a heading or had heading lines extracted. The
        /// output can hold more groups than the input (a split) or fewer (when both parts come back
        /// empty).
        /// </summary>
        private static bool TryBuildHeadings(ImmutableArray<LineGroup> lineGroups, RawPage page, out ImmutableArray<LineGroup> result)
        {
            bool headingFound = false;
            var builder = ImmutableArray.CreateBuilder<LineGroup>();
            for (int i = 0; i < lineGroups.Length; i++)
            {
                var group = lineGroups[i];

                if (HeadingDetector.IsHeading(group.Lines, page))
                {
                    headingFound = true;
                    builder.Add(group.WithHeading());
                }
                else
                {
                    // Heading lines are added before the remaining lines, so an extracted heading
                    // keeps its place above the body text.
                    var (headingLines, remainingLines) = HeadingDetector.ExtractHeading(group, page);
                    if (headingLines.Any())
                    {
                        headingFound = true;
                        builder.Add(new LineGroup(headingLines, true));
                    }

                    if (remainingLines.Any())
                    {
                        builder.Add(new LineGroup(remainingLines, false));
                    }
                }
            }

            result = builder.ToImmutable();
            return headingFound;
        }
    }
}
