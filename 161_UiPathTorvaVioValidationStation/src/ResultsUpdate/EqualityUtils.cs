/*
 * Decides whether two extraction results hold the same content, walking from data points down to
 * their values, derived fields, nested components, content references and token boxes. Field ids
 * are compared ignoring case. Null, empty and blank-valued entries are often treated as absent, so
 * those differences do not count. Value and token lists are compared by position, while derived
 * fields and components are paired by field id regardless of order.
 */
using System.Collections.Immutable;
using System.Linq;
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Data.Extraction;

namespace UiPath.TorvaVio.ValidationStation.ResultsUpdate
{
    internal static class EqualityUtils
    {
        /// <summary>
        /// Two nulls are equal and a single null is not; otherwise the field id (ignoring case),
        /// the missing flag and the value list must all match, with values compared in order.
        /// </summary>
        public static bool AreDataPointsEqual(DataPoint dataPoint, DataPoint other)
        {
            if (dataPoint == null && other == null)
            {
                return true;
            }

            if (dataPoint == null || other == null)
            {
                return false;
            }

            return string.Equals(dataPoint.FieldId, other.FieldId, System.StringComparison.OrdinalIgnoreCase) &&
                   dataPoint.IsMissing == other.IsMissing &&
                   AreEqual(dataPoint.Values, other.Values, AreValuesEqual);
        }

        public static bool AreValuesEqual(ExtractedValue value, ExtractedValue other)
        {
            // Derived fields whose value is null or whitespace are dropped from both sides, so
            // {A:"x", B:" "} equals {A:"x"}.
            var nonEmptyDerivedFields = value.DerivedFields.Where(df => !string.IsNullOrWhiteSpace(df.Value));
            var otherNonEmptyDerivedFields = other.DerivedFields.Where(df => !string.IsNullOrWhiteSpace(df.Value));

            // Derived fields and components are paired by field id, so their order in the arrays
            // does not matter.
            return AreValuesEqual(value.Value, other.Value) &&
                   AreReferencesEqual(value.Reference, other.Reference) &&
                   AreEqual(nonEmptyDerivedFields.ToImmutableArray(), otherNonEmptyDerivedFields.ToImmutableArray(), (v1, v2) => string.Equals(v1.FieldId, v2.FieldId, System.StringComparison.OrdinalIgnoreCase), AreDerivedFieldsEqual) &&
                   AreEqual(value.Components, other.Components, (v1, v2) => string.Equals(v1.FieldId, v2.FieldId, System.StringComparison.OrdinalIgnoreCase), AreDataPointsEqual);
        }

        public static bool AreReferencesEqual(ContentReference reference, ContentReference other)
        {
            // A null reference and one whose IsEmpty is true count as the same.
            var isReferenceEmpty = reference == null || reference.IsEmpty;
            var isOtherReferenceEmpty = other == null || other.IsEmpty;
            if (isReferenceEmpty && isOtherReferenceEmpty)
            {
                return true;
            }

            if (isReferenceEmpty || isOtherReferenceEmpty)
            {
                return false;
            }

            return reference.TextStartIndex == other.TextStartIndex &&
                   reference.TextLength == other.TextLength &&
                   reference.Tokens.Length == other.Tokens.Length &&
                   AreEqual(reference.Tokens, other.Tokens, AreTokensEqual);
        }

        private static bool AreValuesEqual(string value, string other)
        {
            // null and "" count as equal, but "" and " " do not.
            return value == other || (string.IsNullOrEmpty(value) && string.IsNullOrEmpty(other));
        }

        /// <summary>
        /// Positional comparison: arrays of different length are unequal, and otherwise item i of
        /// one array is checked only against item i of the other.
        /// </summary>
        private static bool AreEqual<T>(ImmutableArray<T> first, ImmutableArray<T> second, System.Func<T, T, bool> equalityCheck)
        {
            if (first.Length != second.Length)
            {
                return false;
            }

            for (int i = 0; i < first.Length; i++)
            {
                if (!equalityCheck(first[i], second[i]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Order-independent variant: each item of first is paired with the first item of second
        /// that matcher accepts, or default when none does, and equalityCheck judges that pair. The
        /// checks passed in here return false when exactly one side is null, so an unmatched item
        /// fails the comparison. If several items in first share a field id, they are all compared
        /// with the same partner.
        /// </summary>
        private static bool AreEqual<T>(ImmutableArray<T> first, ImmutableArray<T> second, System.Func<T, T, bool> matcher, System.Func<T, T, bool> equalityCheck)
        {
            if (first.Length != second.Length)
            {
                return false;
            }

            foreach (var firstItem in first)
            {
                var secondItem = second.FirstOrDefault(item => matcher(item, firstItem));
                if (!equalityCheck(firstItem, secondItem))
                {
                    return false;
                }
            }

            return true;
        }

        private static bool AreDerivedFieldsEqual(DerivedField field, DerivedField other)
        {
            if (field == null && other == null)
            {
                return true;
            }

            if (field == null || other == null)
            {
                return false;
            }

            return string.Equals(field.FieldId, other.FieldId, System.StringComparison.OrdinalIgnoreCase) &&
                   field.Value == other.Value;
        }

        /// <summary>
        /// Tokens must agree on page, page size, text span and each bounding box in order, with
        /// boxes compared by the != operator of their type.
        /// </summary>
        private static bool AreTokensEqual(ValueTokens tokens, ValueTokens other)
        {
            if (tokens.Page != other.Page ||
                tokens.PageHeight != other.PageHeight ||
                tokens.PageWidth != other.PageWidth ||
                tokens.TextLength != other.TextLength ||
                tokens.TextStartIndex != other.TextStartIndex ||
                tokens.Boxes.Length != other.Boxes.Length)
            {
                return false;
            }

            for (int i = 0; i < tokens.Boxes.Length; i++)
            {
                if (tokens.Boxes[i] != other.Boxes[i])
                {
                    return false;
                }
            }

            return true;
        }
    }
}
