/*
 * Orders, renames and inspects schema elements and tables. FormatElements and FormatTables run a
 * fixed chain: sort, clean each key with FormatKeys, then make keys unique with EnsureUniqueKeys,
 * so suffixes are numbered in sorted order and computed from cleaned keys. Cells are told apart
 * from plain elements by being SchemaElementCell, and table membership, identifiers and column
 * names all branch on that. The date and UI-node helpers read RawElement as IRawUiNodeElement and
 * fall back to false, null or default for any other kind.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services;
using UiPath.UIAutomationCore;
using UiPath.UIAutomationNext.Utils;
#nullable enable

namespace UiPath.Semantic.Activities.Extensions
{
    internal static class SchemaElementExtensions
    {
        /// <summary>
        /// Matches on GetIdentifier, so a cell must be looked up by its table key and cell key
        /// joined by a colon; a null sequence or no match gives null, and several matches give the
        /// first.
        /// </summary>
        public static ISchemaElement? GetElementByIdentifier(this IEnumerable<ISchemaElement>? elements, string identifier)
            => elements?.FirstOrDefault(e => e.GetIdentifier() == identifier);

        /// <summary>
        /// Ordering runs before key cleanup, so when two elements end up with the same key, the one
        /// that sorts first keeps it unsuffixed. A null input gives an empty list rather than null.
        /// </summary>
        public static List<ISchemaElement> FormatElements(this IEnumerable<ISchemaElement>? elements)
            => elements?
                .OrderByPriority()
                .FormatKeys()
                .EnsureUniqueKeys()?
                .ToList() ?? new();

        /// <summary>
        /// Tables skip the priority step and go straight to OrderByRow by their RawElement's area,
        /// with Rectangle.Empty when there is none, then through the same key cleanup; a null input
        /// gives an empty list.
        /// </summary>
        public static List<SchemaElementTable> FormatTables(this IEnumerable<SchemaElementTable>? tables)
            => tables?.OrderByRow(e => e.RawElement?.Area ?? Rectangle.Empty)
            .FormatKeys()
            .EnsureUniqueKeys()
            .ToList() ?? new();

        public static IEnumerable<ISchemaElement> OrderByPriority(this IEnumerable<ISchemaElement>? elements)
            => elements.OrderByPriority(e => e);

        public static IEnumerable<T>? OrderByPriorityAndTableBounds<T>(this IEnumerable<T>? elements, Func<T, ISchemaElement> elementSelector)
        {
            // As OrderByPriority, but a table's cells are placed by their table's bounds, so they stay together (in
            // their own order) where the table stands.
            var array = elements?.ToArray();
            if (array == null || array.Length == 0)
                return array;

            // Unlike OrderByPriority, the selector result is null-checked here, so an item whose
            // selector gives null does not throw; it lands in the positioned group because a null
            // priority is not greater than zero.
            var result = array
                .Where(e => elementSelector(e)?.ExecutionPriority > 0)
                .OrderByDescending(e => elementSelector(e).ExecutionPriority)
                .ToList();
            result.AddRange(array
                .Where(e => !(elementSelector(e)?.ExecutionPriority > 0))
                .OrderByRow(e => GetPlacement(elementSelector(e))));
            return result;
        }

        /// <summary>
        /// A cell whose table has non-empty Bounds is placed by those bounds; otherwise the
        /// element's own Bounds are used, and a null element gets Rectangle.Empty.
        /// </summary>
        private static Rectangle GetPlacement(ISchemaElement? element)
            => element.TryGetTable(out var table) && table!.Bounds is Rectangle bounds && !bounds.IsEmpty
                ? bounds
                : element?.Bounds ?? Rectangle.Empty;

        /// <summary>
        /// The extractors that gave the element's value, and those the detection recommended for it; null when the
        /// detection does not tell.
        /// </summary>
        public static string[]? GetSubExtractors(this ISchemaElement? element) => (element as SchemaElement)?.SubExtractors;

        public static string[]? GetRecommendedSubExtractors(this ISchemaElement? element) => (element as SchemaElement)?.RecommendedSubExtractors;

        /// <summary>Whether the element's value came from the recommended extractors (true when nothing else is known).</summary>
        public static bool GetIsRecommendedExtractorValue(this ISchemaElement? element)
        {
            var subExtractors = element.GetSubExtractors();
            var recommended = element.GetRecommendedSubExtractors();
            // SequenceEqual is order-sensitive, so the same extractors listed in another order
            // count as not recommended; e.g. ["a","b"] against ["b","a"] gives false.
            return subExtractors == null || recommended == null || subExtractors.SequenceEqual(recommended);
        }

        /// <summary>
        /// Null input returns null and empty input returns the empty array. Items with
        /// ExecutionPriority above zero come first, highest first; e.g. priorities 0, 3, 1, -2 come
        /// out as 3, 1, then the 0 and -2 items in the order OrderByRow gives their Bounds.
        /// </summary>
        public static IEnumerable<T>? OrderByPriority<T>(this IEnumerable<T>? elements, Func<T,ISchemaElement> elementSelector)
        {
            var array = elements?.ToArray();
            
            if (array == null || array.Length == 0)
                return array;

            // OrderByDescending is a stable sort, so items with equal priority keep their input
            // order.
            var result = array
                .Where(e => elementSelector(e).ExecutionPriority > 0)
                .OrderByDescending(e => elementSelector(e).ExecutionPriority)
                .ToList();

            result.AddRange(array
                .Where(e => elementSelector(e).ExecutionPriority <= 0)
                .OrderByRow(e => elementSelector(e).Bounds));

            return result;
        }

        /// <summary>
        /// Lazily yields each element, cloned with a cleaned key only when cleaning changes it;
        /// blank keys pass through untouched.
        /// </summary>
        public static IEnumerable<T> FormatKeys<T>(this IEnumerable<T>? elements)
            where T : ICloneableByKey<T>
        {
            if (elements == null)
            {
                yield break;
            }

            foreach (var element in elements)
            {
                if (string.IsNullOrWhiteSpace(element.Key))
                {
                    yield return element;
                    continue;
                }

                var formattedKey = element.Key.Trim().FormatValue();

                // Whitespace is trimmed before FormatValue. Single-character keys are kept whole,
                // and a key made only of ':', ';' and '.' is left as is rather than emptied; e.g.
                // "Date:." becomes "Date", while ":" and "..." stay unchanged.
                if (formattedKey.Length > 1)
                {
                    var trimmed = formattedKey.TrimEnd(':', ';', '.');
                    if (trimmed.Length > 0)
                        formattedKey = trimmed;
                }

                // RawKey is written on the incoming element before any clone is made, so the
                // caller's object is changed even when a clone is what gets yielded.
                if (element is ISchemaElement schemaElement)
                    schemaElement.RawKey = formattedKey;

                if (formattedKey != element.Key)
                    yield return element.CloneByKey(formattedKey);
                else
                    yield return element;
            }
        }

        /// <summary>
        /// Keys are compared ignoring case, and each repeat gets a numbered suffix; e.g. "Name",
        /// "name", "Name" give "Name", "name (1)", "Name (2)". A null sequence gives an empty map.
        /// </summary>
        public static IDictionary<string, T> GetUniqueKeys<T>(this IEnumerable<T>? elements)
            where T : ICloneableByKey<T>
        {
            var resultKeys = new Dictionary<string, T>();

            if (elements == null)
            {
                return resultKeys;
            }

            // Maps a lower-cased key to the next suffix number to try for it; suffixed keys are
            // entered too, with 1, so a later plain key equal to one of them is itself suffixed.
            var duplicatesInverted = new Dictionary<string, int>();

            foreach (var element in elements)
            {
                var lowerCulture = element.Key.ToLowerInvariant();

                if (!duplicatesInverted.TryGetValue(lowerCulture, out var duplicateCount))
                {
                    duplicatesInverted[lowerCulture] = 1;
                    resultKeys.Add(element.Key, element);
                }
                else
                {
                    var suffixedKey = $"{element.Key} ({duplicateCount})";
                    // Skips numbers whose suffixed form is already taken; e.g. with "A (1)", "A",
                    // "A" in that order, the third element gets "A (2)" because "a (1)" is already
                    // present.
                    while (duplicatesInverted.ContainsKey(suffixedKey.ToLowerInvariant()))
                        suffixedKey = $"{element.Key} ({++duplicateCount})";
                    // Stores the number after the one used, so the next repeat of this key starts
                    // searching from there.
                    duplicatesInverted[lowerCulture] = duplicateCount + 1;
                    duplicatesInverted[suffixedKey.ToLowerInvariant()] = 1;
                    resultKeys.Add(suffixedKey, element);
                }
            }

            return resultKeys;
        }

        public static IEnumerable<T>? EnsureUniqueKeys<T>(this IEnumerable<T>? elements)
            where T : ICloneableByKey<T>
        {
            // Because this is an iterator, GetUniqueKeys runs only once enumeration starts; a null
            // or empty input yields nothing.
            var uniqueKeys = elements.GetUniqueKeys();

            if (uniqueKeys.IsNullOrEmpty())
            {
                yield break;
            }

            foreach (var item in uniqueKeys)
            {
                // Return if already has the same key
                if (item.Key == item.Value.Key)
                {
                    yield return item.Value;
                    continue;
                }

                // Return with unique key if has duplicate
                yield return item.Value.CloneByKey(item.Key);
            }
        }

        public static string? GetColumnName(this ISchemaElement element)
            => element is SchemaElementCell cell ? cell.ColumnName : element.Key;

        public static SchemaElementTable? GetTable(this ISchemaElement element)
            => element is SchemaElementCell cell ? cell.Table : null;

        /// <summary>
        /// A cell's identifier is its TableKey and Key joined by a colon, e.g. table "Items" and
        /// cell "Price" give "Items:Price"; a plain element's identifier is its Key.
        /// </summary>
        public static string GetIdentifier(this ISchemaElement element)
            => element is SchemaElementCell cell ? $"{cell.TableKey}:{cell.Key}" : element.Key;

        /// <summary>The query (question) that an element found by a query answers: its key as it was asked.</summary>
        public static string? GetQuery(this ISchemaElement? element) => element?.RawKey;

        /// <summary>The name shown for the element: its identifier (table:column for a cell) in debug mode.</summary>
        public static string? GetDisplayName(this ISchemaElement? element, bool isDebugMode)
            => isDebugMode ? element?.GetIdentifier() : element.GetDisplayName();

        /// <summary>The table that a cell belongs to; false for a plain element.</summary>
        public static bool TryGetTable(this ISchemaElement? element, out SchemaElementTable? table)
        {
            table = (element as SchemaElementCell)?.Table;
            return table != null;
        }

        /// <summary>Whether the element stands on a UI node that can be highlighted.</summary>
        public static bool IsHighlightable(this ISchemaElement? element) => element.GetRawUiNodeElement()?.Node != null;

        /// <summary>Whether the element is a date field of the destination, which takes dates in its own format.</summary>
        public static bool IsDateFormatRequired(this ISchemaElement? element) => element.GetRawUiNodeElement()?.DateTimeInfo != null;

        public static string? GetDisplayName(this ISchemaElement? element)
            => element?.Key;

        /// <summary>
        /// A blank value returns false with the default DateTime. An element with its own
        /// DateFormat is parsed with that format and the fallback's FormatInfo; otherwise
        /// DateTimeHelper parses it with the fallback format, which may be null.
        /// </summary>
        public static bool TryGetValueAsDatetime(this ISchemaElement element, SemaDateTimeFormatInfo? fallbackFormat, out DateTime asDateTime)
        {
            asDateTime = default;

            if (string.IsNullOrWhiteSpace(element.Value))
                return false;
            
            if (!element.DateFormat.IsNullOrEmpty())
                return DateTimeUtils.TryParseDate(element.Value, element.DateFormat, fallbackFormat?.FormatInfo, out asDateTime);

            return DateTimeHelper.TryGetDateTimeFromDateString(element.Value, fallbackFormat, out asDateTime);
        }

        public static string[] GetDatePossiblePatterns(this ISchemaElement schemaElement)
            => DateTimeHelper.GetDatePossiblePatterns(schemaElement.RawValue);

        /// <summary>
        /// Falls back to the enum's default value when the element is null, its RawElement is not
        /// an IRawUiNodeElement, or it has no DateTimeInfo.
        /// </summary>
        public static DateTimeType GetDateTimeType(this ISchemaElement? schemaElement)
            => (schemaElement?.RawElement as IRawUiNodeElement)?.DateTimeInfo?.Type ?? default;

        public static bool TryGetDateTimeInfo(this ISchemaElement schemaElement, [NotNullWhen(true)] out IDateTimeInfo? dateTimeInfo)
        {
            dateTimeInfo = default;

            if (schemaElement.RawElement is not IRawUiNodeElement rawElement)
                return false;

            dateTimeInfo = rawElement.DateTimeInfo;
            return dateTimeInfo != null;
        }

        public static bool TryGetDateTimeGroupInfo(this ISchemaElement schemaElement, [NotNullWhen(true)] out IDateTimeGroupInfo? dateTimeGroupInfo)
        {
            dateTimeGroupInfo = default;

            if (schemaElement.RawElement is not IRawUiNodeElement rawElement)
                return false;

            dateTimeGroupInfo = rawElement.DateTimeGroupInfo;
            return dateTimeGroupInfo != null;
        }

        public static bool TryGetTableIdentifier(this ISchemaElement schemaElement, out string? tableIdentifier)
        {
            tableIdentifier = schemaElement.GetTableIdentifier();
            return !string.IsNullOrWhiteSpace(tableIdentifier);
        }

        public static string? GetTableIdentifier(this ISchemaElement element)
            => element is SchemaElementCell cell ? cell.TableKey : null;

        public static bool IsPartOfTable(this ISchemaElement schemaElement)
            => schemaElement is SchemaElementCell;

        public static IRawUiNodeElement? GetRawUiNodeElement(this ISchemaElement? schemaElement)
            => schemaElement.TryGetRawUiNodeElement(out var rawElement) ? rawElement : null;

        public static bool TryGetRawUiNodeElement(this ISchemaElement? schemaElement, out IRawUiNodeElement? rawUiNodeElement)
        {
            rawUiNodeElement = null;
            if (schemaElement == null)
                return false;

            rawUiNodeElement = schemaElement.RawElement as IRawUiNodeElement;
            return rawUiNodeElement != null;
        }

        /// <summary>
        /// Only DateTime and None are produced: DateTime when the raw UI node carries
        /// DateTimeGroupInfo.
        /// </summary>
        public static SchemaMatchingGroupType GetSchemaMatchingGroupType(this ISchemaElement? schemaElement)
        {
            if (schemaElement == null)
                return SchemaMatchingGroupType.None;

            if(TryGetDateTimeGroupInfo(schemaElement, out IDateTimeGroupInfo? _))
                return SchemaMatchingGroupType.DateTime;

            return SchemaMatchingGroupType.None;
        }

        /// <summary>
        /// Clones from the element's RawValue, passing an Optional that explicitly holds null as
        /// the third argument and null for the first and last.
        /// </summary>
        public static ISchemaElement? ClearTransformation(this ISchemaElement schemaElement)
            => schemaElement.Clone(null, (Optional<string>)schemaElement.RawValue, new Optional<string>((string?)null), null);
    }
}
