/*
 * Maps a free-text checkbox value to a checked or unchecked flag, and the Try methods report
 * whether the text was recognised at all.
 */
namespace UiPath.Semantic.Activities.Services
{
    using System;
    using System.Linq;
    using Extensions;
    using Models;

    internal static class ExecutionHelper
    {
        // Values based on HTML checkbox state (i.e. '<input type="checkbox" checked="true"/>', '<input type="checkbox" checked="false"/>')
        public const string CheckboxIsChecked = "true";
        public const string CheckboxIsUnchecked = "false";

        private static readonly string[] s_checkboxIsChecked = { CheckboxIsChecked, "yes", "checked", "x" };
        private static readonly string[] s_checkboxIsUnchecked = { CheckboxIsUnchecked, "no", "unchecked" };

        /// <summary>
        /// A missing source element yields a null value, which the overload below treats as
        /// unchecked and reports as recognised.
        /// </summary>
        internal static bool TryInferCheckboxState(SchemaMatchingElement element, out bool isChecked)
            => TryInferCheckboxState(element.SourceElement?.Value, element.SourceElement?.GetIdentifier(), out isChecked);

        internal static bool TryInferCheckboxState(string? value, string? sourceKey, out bool isChecked)
        {
            isChecked = false;
            // Trimming and lower-casing let the exact-match lists below catch variants, e.g. " YES
            // " becomes "yes" and counts as checked.
            value = value?.Trim().ToLowerInvariant();
            if (string.IsNullOrWhiteSpace(value))
            {
                isChecked = false;
                return true;
            }

            // Also accepts "is <key>", e.g. key "Married" with value "is married" counts as
            // checked.
            if (s_checkboxIsChecked.Contains(value) || $"is {sourceKey}".Equals(value, StringComparison.OrdinalIgnoreCase))
            {
                isChecked = true;
                return true;
            }

            if (s_checkboxIsUnchecked.Contains(value))
            {
                isChecked = false;
                return true;
            }

            // Unrecognised text such as "maybe" returns false and leaves isChecked false.
            return false;
        }
    }
}
