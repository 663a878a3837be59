/*
 * Extracts field values from a document's text with per-field regular expressions. Extract builds
 * one instance per call and picks the text to search: the visual projection starting at 0, or the
 * bounded slice of the raw text. It then turns each field that has a configuration into a
 * DataPoint. Simple fields take every match of their expression; table fields are cut into
 * regions, then rows, then one cell per column. Every TextFragment carries its offset in the
 * searched text, so matched spans can be mapped back to content references on the tokenized
 * document or the visual projection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using UiPath.DocumentProcessing.Contracts.DataExtraction;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.DocumentProcessing.Contracts.Extensions.TextProjection;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.IntelligentOCR.Activities.DataExtraction.Regex.Configuration;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Data.Extraction;
using UiPath.TorvaVio.Utils;

namespace UiPath.IntelligentOCR.Activities.DataExtraction.Regex
{
    using Regex = System.Text.RegularExpressions.Regex;

    internal class RegexExtractorCore
    {
        private readonly bool _useVisualAlignment;
        /// <summary>
        /// Both are Lazy, so the costly mapping and projection run at most once per call and only
        /// when first used. The tokenized document is needed for every extracted value; the
        /// projection only with visual alignment.
        /// </summary>
        private readonly Lazy<TokenizedDocument> _tokenizedDocument;
        private readonly Lazy<IDocumentTextProjection> _visualTextProjection;
        private readonly TimeSpan _timeout;

        private RegexExtractorCore(bool useVisualAlignment, int timeoutInMilliseconds, Document dom, ResultsDocumentBounds bounds)
        {
            Check.NotNull(dom, nameof(dom));
            Check.NotNull(bounds, nameof(bounds));
            
            _useVisualAlignment = useVisualAlignment;
            
            // Zero or negative means no timeout; 500 gives a half-second limit per match
            // operation.
            _timeout = timeoutInMilliseconds <= 0
                ? Regex.InfiniteMatchTimeout
                : TimeSpan.FromMilliseconds(timeoutInMilliseconds);

            _tokenizedDocument = new Lazy<TokenizedDocument>(() => DocumentMapper.Map(dom));
            _visualTextProjection = new Lazy<IDocumentTextProjection>(() => dom.GetVisualTextProjection(bounds));
        }

        public static ExtractorResult Extract(Field[] fields, FieldExpressionConfiguration[] configurations, 
                                              bool useVisualAlignment, Document dom, string text, ResultsDocumentBounds bounds, 
                                              int timeoutInMilliseconds = -1)
        {
            var extractorCore = new RegexExtractorCore(useVisualAlignment, timeoutInMilliseconds, dom, bounds);
            // With visual alignment the searched text starts at offset 0 of the projection.
            // Otherwise the fragment keeps bounds.TextStartIndex so offsets stay absolute in the
            // full text; e.g. bounds starting at 120 with length 40 search text[120..160).
            var fragment = useVisualAlignment
                ? new TextFragment(0, extractorCore._visualTextProjection.Value.ProjectedText)
                : new TextFragment(bounds.TextStartIndex, text.Substring(bounds.TextStartIndex, bounds.TextLength));
            
            // Fields with no configuration or no match produce null and are dropped before
            // mapping.
            var dataPoints = fields.Select(field => extractorCore.CreateFieldDataPoint(field, configurations, fragment))
                                   .Where(dataPoint => dataPoint != null)
                                   .Select(LogicalDocumentMapper.MapDataPoint)
                                   .ToArray();
            
            return new ExtractorResult(dataPoints);
        }

        private DataPoint CreateFieldDataPoint(Field field, FieldExpressionConfiguration[] configurations, TextFragment fragment)
        {
            // SingleOrDefault throws if two configurations share a field id ignoring case.
            var configuration = configurations
                                .SingleOrDefault(c => string.Equals(c.FieldId, field.FieldId, StringComparison.OrdinalIgnoreCase));
            
            if (configuration == null)
                return null;
            
            // A table field needs a configuration that was read with ColumnConfigurations, since
            // the cast fails on a plain FieldExpressionConfiguration.
            if (field.Type == FieldType.Table)
                return GetTableDataPoint((TableFieldExpressionConfiguration)configuration, field, fragment);

            return GetDataPoint(configuration, field, fragment);
        }
        
        private DataPoint GetTableDataPoint(TableFieldExpressionConfiguration tableConfiguration, Field field, TextFragment fragment)
        {
            TextFragment[] tableFragments = ExtractTableFragments(tableConfiguration, fragment);
            TextFragment[] rows = ExtractRows(tableConfiguration.RowConfiguration, tableFragments);
        
            // A table with no rows yields no data point at all rather than an empty table.
            if (!rows.Any())
                return null;
                            
            IEnumerable<Dictionary<string, DataPoint>> cells = GetTableCells(rows, field.Components, tableConfiguration.ColumnConfigurations);
            
            return TableDataPointFactory.Create(field, cells);
        }
        
        private TextFragment[] ExtractTableFragments(TableFieldExpressionConfiguration tableConfiguration, TextFragment fragment)
        {
            // Without a table expression the whole fragment is one table region.
            if (string.IsNullOrEmpty(tableConfiguration?.Expression))
                return new[] { fragment };

            var regex = new Regex(tableConfiguration.Expression, tableConfiguration.Options, _timeout);
            var matches = regex.Matches(fragment.Text);

            var groups = new List<Group>();
            // Only numbered capture groups that took part in the match count as regions. A match
            // of a pattern with no groups contributes nothing, which leaves no regions and so no
            // rows.
            foreach (var match in matches)
            {
                var m = (Match)match;
                
                if (m.Groups.Count <= 1)
                    continue;
                
                for (int g = 1; g < m.Groups.Count; g++)
                {
                    Group group = m.Groups[g];
                
                    if (!group.Success)
                        continue;
                
                    groups.Add(group);
                }
            }

            // Filtering runs across the groups of all matches, so a region nested inside another
            // region is dropped.
            var uniqueNonOverlappingGroups = GetUniqueNonOverlappingGroups(groups);

            // Group indexes are relative to fragment.Text, so the fragment's start is added to
            // keep offsets absolute.
            return uniqueNonOverlappingGroups
                   .Select(tg => new TextFragment(fragment.StartIndex + tg.Index, tg.Value))
                   .ToArray();
        }

        private TextFragment[] ExtractRows(ExpressionConfiguration regexConfig, TextFragment[] tableFragments)
        {
            if (string.IsNullOrEmpty(regexConfig?.Expression))
                return SplitIntoRowsByLines(tableFragments);

            return ExtractRowsByRegex(regexConfig, tableFragments);
        }

        private TextFragment[] ExtractRowsByRegex(ExpressionConfiguration regexConfig, TextFragment[] tableFragments)
        {
            var rows = new List<TextFragment>();
            
            var regex = new Regex(regexConfig.Expression, regexConfig.Options, _timeout);
            foreach (var tableFragment in tableFragments)
            {
                var matches = regex.Matches(tableFragment.Text);
                
                foreach (Match match in matches)
                {
                    // When the row pattern has groups, only group 1 is the row, and an unmatched
                    // or blank group 1 skips that match. Without groups the whole match is the
                    // row. Blank rows are never added.
                    if (match.Groups.Count > 1)
                    {
                        var group = match.Groups[1];
                        if (group.Success == false || string.IsNullOrWhiteSpace(group.Value))
                            continue;
                        
                        rows.Add(new TextFragment(tableFragment.StartIndex + group.Index, group.Value));
                    }
                    else if (!string.IsNullOrWhiteSpace(match.Value))
                        rows.Add(new TextFragment(tableFragment.StartIndex + match.Index, match.Value));
                }
            }

            return rows.ToArray();
        }

        private TextFragment[] SplitIntoRowsByLines(TextFragment[] tableFragments)
        {
            // Each table region is split on line breaks, as SplitFragmentIntoLines does.
            return tableFragments.SelectMany(TextFragmentExtensions.SplitFragmentIntoLines).ToArray();
        }

        private IEnumerable<Dictionary<string, DataPoint>> GetTableCells(TextFragment[] rows, Field[] fields, 
                                                                         List<FieldExpressionConfiguration> columnConfigurations)
        {
            var cells = new List<Dictionary<string, DataPoint>>();
            foreach (var row in rows)
            {
                var dict = new Dictionary<string, DataPoint>();
                // Columns are the field's components; a later component with the same FieldId
                // overwrites an earlier cell.
                foreach (var columnField in fields)
                {
                    DataPoint dataPoint = GetTableCell(columnField, columnConfigurations, row);
                    if (dataPoint != null)
                        dict[columnField.FieldId] = dataPoint;
                }
                
                // Do not add empty rows (i.e. without any columns extracted)
                if (dict.Any())
                    cells.Add(dict);
            }

            return cells;
        }
        
        private DataPoint GetTableCell(Field columnField, List<FieldExpressionConfiguration> fieldConfigurations, TextFragment row)
        {
            // A column with no configuration passes null on, which GetDataPoint turns into no
            // cell; duplicate column ids make SingleOrDefault throw.
            var fieldConfig = fieldConfigurations
                              .SingleOrDefault(f => string.Equals(f.FieldId, columnField.FieldId, StringComparison.InvariantCultureIgnoreCase));

            return GetDataPoint(fieldConfig, columnField, row);
        }
        
        private DataPoint GetDataPoint(FieldExpressionConfiguration fieldConfig, Field field, TextFragment fragment)
        {
            // A null configuration or expression means the field is not extracted.
            if (fieldConfig?.Expression == null)
                return null;
            
            var regex = new Regex(fieldConfig.Expression, fieldConfig.Options, _timeout);

            var extractedValues = ExtractValue(regex, field.IsMultiValue, fragment);
            
            // No usable match gives null, which callers treat as a missing field or cell.
            if (extractedValues.Any())
                return new DataPoint(field.FieldId, 
                                     field.FieldName, 
                                     field.Type, 
                                     false, 
                                     false,
                                     ResultsDataSource.Automatic,
                                     extractedValues,
                                     0);

            return null;
        }

        private ImmutableArray<ExtractedValue> ExtractValue(Regex regex, bool isMultiValueField, TextFragment fragment)
        {
            try
            {
                // Each match whose numbered groups, after nested and duplicate spans are filtered
                // out, include a non-blank one becomes one candidate value.
                var matchesGroups = from match in regex.Matches(fragment.Text).OfType<Match>()
                                    let groups = match.Groups
                                    where groups.Count > 1 // group 0 is the full match so we need more than one group
                                    let uniqueGroups = GetUniqueNonOverlappingGroups(groups.OfType<Group>().Skip(1).Where(g => g.Success).ToList())
                                    where uniqueGroups.Any(g => !string.IsNullOrWhiteSpace(g.Value)) // We don't want to capture empty group
                                    select uniqueGroups;

                // The query is deferred, so matching, and any timeout, happens here inside the
                // try.
                var matches = matchesGroups.ToList();
                if (matches.Count == 0)
                     return ImmutableArray<ExtractedValue>.Empty;

                // A single-value field splits confidence across its candidates, so 4 candidates
                // get 0.25 each; a multi-value field gives each candidate 1.
                float confidence = isMultiValueField ? 1 : 1f / matches.Count;
                     
                return matches.Select(groups => CreateExtractedValue(groups, confidence, fragment)).ToImmutableArray();
            }
            catch (RegexMatchTimeoutException e)
            {
                // The timeout is traced and rethrown, so it still reaches the caller of Extract.
                Trace.TraceError(e.ToString());
                
                throw;
            }
        }

        private ExtractedValue CreateExtractedValue(IReadOnlyCollection<Group> uniqueGroups, float confidence, TextFragment fragment)
        {
            // The value joins the kept groups in text order, while the reference spans from the
            // first group's start to the furthest end, gaps included. Groups "AB" at 3 and "CD" at
            // 8, in a fragment starting at 100, give "ABCD", length 10 - 3 = 7 and absolute index
            // 103.
            var value = string.Join(string.Empty, uniqueGroups.OrderBy(v => v.Index).Select(v => v.Value));
                     
            int minIndex = uniqueGroups.Min(v => v.Index);
            int length = uniqueGroups.Max(v => v.Index + v.Length) - minIndex;
            int absoluteMinIndex = minIndex + fragment.StartIndex;
            
            // The reference is built against the same text the offsets came from: the visual
            // projection or the tokenized document.
            var reference = _useVisualAlignment
                ? _visualTextProjection.Value.CreateContentReference(absoluteMinIndex, length).MapReference()
                : ContentReference.CreateReference(_tokenizedDocument.Value, absoluteMinIndex, length);
                     
            return ExtractedValue.AutomaticValue(_tokenizedDocument.Value, value, reference, confidence);
        }
        
        /// <summary>
        /// Keeps a group only if no other distinct span fully contains it and no group with the
        /// same span was kept before. For example, A [0,10), B [2,5) and C [0,10) keep only A,
        /// because B lies inside A and C repeats A. Groups that merely overlap without containment
        /// are both kept.
        /// </summary>
        private static List<Group> GetUniqueNonOverlappingGroups(IReadOnlyCollection<Group> allCaptureGroups)
        {
            var uniqueGroups = new List<Group>();
            
            foreach (var group in allCaptureGroups)
            {
                var isGroupNotOverlapping = allCaptureGroups.Any(v => IsGroupContainedIn(v, group));
                var isDuplicate = uniqueGroups.Any(v => IsDuplicateGroup(v, group));
                
                if (isGroupNotOverlapping || isDuplicate)
                    continue;
                    
                uniqueGroups.Add(group);
            }

            return uniqueGroups;
        }

        /// <summary>
        /// Equal spans are excluded here so two identical groups don't remove each other;
        /// IsDuplicateGroup handles them instead.
        /// </summary>
        private static bool IsGroupContainedIn(Group largerGroup, Group smallerGroup) =>
            !ReferenceEquals(largerGroup, smallerGroup)
              && largerGroup.Index <= smallerGroup.Index
              && smallerGroup.Index + smallerGroup.Length <= largerGroup.Index + largerGroup.Length
              && !IsDuplicateGroup(largerGroup, smallerGroup);

        /// <summary>
        /// True for two distinct group objects with the same start and end.
        /// </summary>
        private static bool IsDuplicateGroup(Group v, Group g) =>
            !ReferenceEquals(v, g)
              && v.Index == g.Index
              && g.Index + g.Length == v.Index + v.Length;
    }
}
