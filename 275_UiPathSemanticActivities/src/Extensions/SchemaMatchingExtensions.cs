/*
 * Extension methods over a schema matching that decide whether a run needs user confirmation or
 * goes row by row, look up mappings, and settle date formats for source elements. Date handling
 * runs in two passes: FillPossibleDateFormats works out candidate formats on the source schema's
 * elements, and FillDateFormats (which calls it first) copies the results onto each mapping's own
 * source element. FillDateFormatsFromCache goes the other way, pushing formats already stored on
 * mappings back onto a reloaded source schema. Mappings are matched to elements by identifier, and
 * the enabled mappings are searched before the disabled ones.
 */
using System.Linq;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Utils;

namespace UiPath.Semantic.Activities.Extensions
{
    internal static class SchemaMatchingExtensions
    {
        /// <summary>
        /// Gives the source schema's elements the date formats chosen for the mappings' source elements (the same
        /// element by identifier), where they have none yet: a reloaded source keeps the user's choices.
        /// </summary>
        public static void FillDateFormatsFromCache(this SchemaMatching schemaMatching)
        {
            // When several mappings share a source identifier, the format of the first one in
            // mapping order is used.
            var chosen = schemaMatching?.Mappings?
                .Where(m => !string.IsNullOrEmpty(m.SourceElement?.DateFormat))
                .GroupBy(m => m.SourceElement!.GetIdentifier())
                .ToDictionary(g => g.Key, g => g.First().SourceElement!.DateFormat);
            if (chosen == null || chosen.Count == 0 || schemaMatching!.SourceSchema == null)
            {
                return;
            }

            foreach (var element in schemaMatching.SourceSchema.GetAll(e => string.IsNullOrEmpty(e.DateFormat)))
            {
                if (chosen.TryGetValue(element.GetIdentifier(), out var dateFormat))
                {
                    element.DateFormat = dateFormat;
                }
            }
        }

        /// <summary>
        /// Returns true only when the target technology has no bulk insert, the source is not
        /// single-row, and some table data must go to a field outside any table.
        /// </summary>
        public static bool IsMultiRowExecution(this SchemaMatching schemaMatching)
        {
            var targetSchema = schemaMatching?.TargetSchema;
            var sourceSchema = schemaMatching?.SourceSchema;

            if (targetSchema == null || sourceSchema == null)
            {
                return false;
            }

            if (targetSchema.Technology.IsBulkInsertSupported())
            {
                return false;
            }

            if (sourceSchema.IsSingleRow())
            {
                return false;
            }

            // A non-null but empty Mappings array yields false here, while a null Mappings falls
            // back to checking whether any source element belongs to a table.
            if (schemaMatching.Mappings != null)
            {
                return schemaMatching.Mappings.Any(m => m.SourceElement?.IsPartOfTable() == true
                    && m.TargetElement != null && !m.TargetElement.IsPartOfTable());
            }

            return schemaMatching.SourceSchema?.GetElements()?.Any(e => e.IsPartOfTable()) == true;
        }

        /// <summary>
        /// No null checks are made here, so Mappings, SourceSchema and TargetSchema must all be
        /// set.
        /// </summary>
        public static bool RequiresUserConfirmation(this SchemaMatching schemaMatching, double minScore)
        {
            if (schemaMatching.Mappings.Length == 0)
            {
                return true;
            }

            // For unstructured sources, only missing elements or blank source values call for
            // confirmation; scores and origin are not considered.
            if (schemaMatching.SourceSchema.IsUnstructured())
            {
                var sourceElements = schemaMatching.SourceSchema.GetElements().ToArray();
                var targetElements = schemaMatching.TargetSchema.GetElements().ToArray();
                return sourceElements.Length == 0 || sourceElements.Any(e => string.IsNullOrWhiteSpace(e.Value))
                    || targetElements.Length == 0;
            }

            // Direct and Cached matchings skip the score and coverage checks below.
            if (schemaMatching.Origin == SchemaMatchingOrigin.Direct
                || schemaMatching.Origin == SchemaMatchingOrigin.Cached)
            {
                return false;
            }

            // Because && binds tighter than ||, this is "any score below minScore, or (some source
            // element is unmapped and some target element is unmapped)". For example, with
            // minScore 0.8, all scores at 0.9 and one unmapped source element but every target
            // mapped, the result is false. Identifiers are compared case-insensitively here.
            return schemaMatching.Mappings.Any(m => m.Score < minScore)
                || !schemaMatching.SourceSchema.GetElements().All(
                        se => schemaMatching.Mappings.Any(m => m.SourceIdentifier.Equals(se.GetIdentifier(), System.StringComparison.OrdinalIgnoreCase)))
                    && !schemaMatching.TargetSchema.GetElements().All(
                        te => schemaMatching.Mappings.Any(m => m.TargetIdentifier.Equals(te.GetIdentifier(), System.StringComparison.OrdinalIgnoreCase)));
        }

        public static void FillDateFormats(this SchemaMatching schemaMatching)
        {
            var sourceElements = schemaMatching.SourceSchema?.GetElements().ToArray();
            if (sourceElements.IsNullOrEmpty())
            {
                return;
            }

            // Computes candidates on the schema elements first, so the loop below can copy them
            // onto the mappings.
            schemaMatching.FillPossibleDateFormats();

            // Each mapping's SourceElement is dereferenced without a null check, so every mapping
            // must have one.
            schemaMatching.Mappings.ForEach(mapping =>
            {
                var sourceElement = sourceElements.GetElementByIdentifier(mapping.SourceIdentifier);
                if (sourceElement == null) { return; }

                mapping.SourceElement.PossibleDateFormats = sourceElement.PossibleDateFormats;

                if (mapping.SourceElement.PossibleDateFormats.IsNullOrEmpty()) { return; }

                // A format already settled on the schema element takes priority over anything
                // derived from the target.
                if (sourceElement.DateFormat != null)
                {
                    mapping.SourceElement.DateFormat = sourceElement.DateFormat;
                    return;
                }

                var targetElement = mapping.TargetElement;
                if (targetElement?.DateFormat == null)
                {
                    return;
                }

                // Picks the first candidate similar to the target's format; this is null when none
                // is similar.
                mapping.SourceElement.DateFormat = mapping.SourceElement.PossibleDateFormats
                    .FirstOrDefault(f => DateTimeHelper.AreSimilarDateFormats(f, targetElement.DateFormat));
            });
        }

        public static void FillPossibleDateFormats(this SchemaMatching schemaMatching)
        {
            var sourceSchema = schemaMatching.SourceSchema;
            if (sourceSchema == null)
            {
                return;
            }

            sourceSchema.GetElements().ToArray().ForEach(sourceElement =>
            {
                if (sourceElement == null)
                {
                    return;
                }

                // A format that still parses the element's value is kept, and that element gets no
                // candidate list.
                if (sourceElement.DateFormat != null && DateTimeUtils.TryParseDate(sourceElement.Value, sourceElement.DateFormat, out _))
                {
                    return;
                }

                var possiblePatterns = sourceElement.GetDatePossiblePatterns();
                // If no pattern fits the value, the element is left unchanged, including any
                // DateFormat that failed to parse.
                if (!possiblePatterns.Any())
                {
                    return;
                }

                sourceElement.PossibleDateFormats = possiblePatterns;

                // Looks through enabled and then disabled mappings; a stored mapping format
                // survives only if it is still a candidate, and is cleared otherwise.
                var mapping = schemaMatching.GetMappingBySourceElement(sourceElement);
                if (mapping?.SourceElement.DateFormat != null)
                {
                    if (possiblePatterns.Contains(mapping.SourceElement.DateFormat))
                    {
                        sourceElement.DateFormat = mapping.SourceElement.DateFormat;
                        return;
                    }
                    else
                    {
                        mapping.SourceElement.DateFormat = null;
                    }
                }

                if (sourceElement.DateFormat != null)
                {
                    if (!possiblePatterns.Contains(mapping?.SourceElement.DateFormat))
                    {
                        sourceElement.DateFormat = null;
                    }
                }

                // A single candidate is taken directly. Otherwise the element's ambiguity is
                // resolved from other rows: for example, with candidates {A, B} here and another
                // row whose same-identifier element has only {B}, DateFormat becomes B and
                // PossibleDateFormats narrows to {B}.
                if (possiblePatterns.Length == 1)
                {
                    sourceElement.DateFormat = possiblePatterns.First();
                }
                else
                {
                    // This return only leaves the lambda, so the other elements are still
                    // processed; this one stays without a chosen format.
                    if (schemaMatching.SourceSchema.IsSingleRow()) { return; }

                    var identifier = sourceElement.GetIdentifier();
                    foreach (var currentSourceRow in schemaMatching.SourceSchema.GetRows())
                    {
                        var currentSourceElement = currentSourceRow.GetElementByIdentifier(identifier);

                        // Skips the element itself when it appears in the rows, since its own
                        // candidates are already known to be ambiguous.
                        if (currentSourceElement != null && currentSourceElement != sourceElement)
                        {
                            var currentPossiblePatterns = currentSourceElement.GetDatePossiblePatterns();
                            if (currentPossiblePatterns.Length == 1)
                            {
                                var datePattern = currentPossiblePatterns.First();
                                if (possiblePatterns.Contains(datePattern))
                                {
                                    sourceElement.DateFormat = datePattern;
                                    sourceElement.PossibleDateFormats = currentPossiblePatterns;
                                    break;
                                }
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Identifiers are compared with ==, so case-sensitively, unlike RequiresUserConfirmation.
        /// Returns null when neither list matches, or when allowDisabled is false and no enabled
        /// mapping matches.
        /// </summary>
        public static SchemaMatchingElement GetMappingBySourceElement(this SchemaMatching schemaMatching, ISchemaElement sourceElement, bool allowDisabled = true)
        {
            var sourceIdentifier = sourceElement.GetIdentifier();

            var mapping = schemaMatching.Mappings.FirstOrDefault(m => m.SourceIdentifier == sourceIdentifier);
            if (mapping == null)
            {
                if (!allowDisabled)
                {
                    return null;
                }

                mapping = schemaMatching.DisabledMappings.FirstOrDefault(m => m.SourceIdentifier == sourceIdentifier);
            }

            return mapping;
        }

        /// <summary>
        /// Targets are matched with == on the interface type, which is reference identity, so only
        /// the same element instance is found.
        /// </summary>
        public static SchemaMatchingElement GetMappingByTargetElement(this SchemaMatching schemaMatching, ISchemaElement targetElement, bool allowDisabled = true)
        {
            var mapping = schemaMatching.Mappings.FirstOrDefault(m => m.TargetElement == targetElement);
            if (mapping == null)
            {
                if (!allowDisabled)
                {
                    return null;
                }

                mapping = schemaMatching.DisabledMappings.FirstOrDefault(m => m.TargetElement == targetElement);
            }

            return mapping;
        }
    }
}
