/*
 * Converts between zero-based page indices and the field ids that mark page-matching evidence.
 * Each id is a fixed prefix followed by the 1-based page number.
 */
namespace UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.VSIntegration.Mappers {
    using System;
    using UiPath.TorvaVio.Utils;

    internal static class IntegrationConventions {
        private const string PageEvidenceFieldIdPrefix = "MatchingInfo_Page_";

        public static string GetPageEvidenceFieldId(int page) {
            Check.Positive(page, nameof(page));
            // Page index 2 becomes "MatchingInfo_Page_3".
            return $"{PageEvidenceFieldIdPrefix}{page + 1}";
        }

        public static bool IsEvidenceFieldId(string fieldId) {
            Check.NotNull(fieldId, nameof(fieldId));
            return fieldId.StartsWith(PageEvidenceFieldIdPrefix, StringComparison.OrdinalIgnoreCase);
        }

        public static bool TryParseEvidenceFieldId(string fieldId, out int pageIndex) {
            Check.NotNull(fieldId, nameof(fieldId));

            if (fieldId.StartsWith(PageEvidenceFieldIdPrefix, StringComparison.OrdinalIgnoreCase)
                && int.TryParse(fieldId.Substring(PageEvidenceFieldIdPrefix.Length), out var pageNumber)) {
                pageIndex = pageNumber - 1;
                return true;
            }

            pageIndex = -1;
            return false;
        }
    }
}
