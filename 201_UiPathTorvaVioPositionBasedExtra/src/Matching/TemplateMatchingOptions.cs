using UiPath.TorvaVio.Data.StringSearch;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.PositionBasedExtraction.Matching
{
    /// <summary>
    /// Thresholds for one matching pass. DefaultMatchingConfiguration lists the passes from
    /// strictest to most lenient.
    /// </summary>
    internal class TemplateMatchingOptions
    {
        /// <summary>
        /// Min percentage of template's fields that need to be matched in order for a template to be considered a match.
        /// </summary>
        public float MinimumMatchedTemplateFieldPercentage { get; }

        /// <summary>
        /// The arguments to StringSearchOptions are passed through without interpretation here.
        /// </summary>
        public StringSearchOptions StringSearchOptions { get; }

        internal TemplateMatchingOptions(float minimumMatchedTemplateFieldPercentage, StringSearchOptions stringSearchOptions) {
            Check.NotNull(stringSearchOptions, "stringSearchOptions");

            StringSearchOptions = stringSearchOptions;
            MinimumMatchedTemplateFieldPercentage = minimumMatchedTemplateFieldPercentage;
        }
        
        // Try to find identical words with 100% matching fields.
        private static readonly TemplateMatchingOptions PerfectMatch =
            new TemplateMatchingOptions(100, new StringSearchOptions(0, 0, false));

        // Try to find 100% matching fields with some diff in words.
        private static readonly TemplateMatchingOptions GoodMatch =
            new TemplateMatchingOptions(
                100, 
                new StringSearchOptions(30, 30, true));

        // Try to find some matching fields with considerable amount of OCR errors and word merges.
        private static readonly TemplateMatchingOptions BadOcrMatch =
            new TemplateMatchingOptions(
                50, 
                new StringSearchOptions(50, 30, true));

        /// <summary>
        /// The order of this array sets the order of the passes, strictest first.
        /// </summary>
        public static readonly TemplateMatchingOptions[] DefaultMatchingConfiguration = {
            PerfectMatch,
            GoodMatch,
            BadOcrMatch
        };
    }
}
