/*
 * Holds one immutable extracted value: its text, an optional unformatted text, where it sits in
 * the document, any derived fields or component data points, and its confidence and OCR
 * confidence. The main constructor enforces the shape rules. AsConfirmed and every With... method
 * build a fresh instance through that constructor, so a change that breaks a rule fails there
 * instead of producing a bad copy. AutomaticValue builds a plain text value and derives its OCR
 * confidence from the document words that its reference points at.
 */
using System.Collections.Immutable;
using System.Linq;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Data.Extraction
{
    internal class ExtractedValue
    {
        public readonly string Value;
        public readonly string UnformattedValue;
        public readonly ContentReference Reference;
        public readonly ImmutableArray<DerivedField> DerivedFields;
        public readonly ImmutableArray<DataPoint> Components;
        public readonly float Confidence;
        public readonly bool OperatorConfirmed;
        public readonly float OcrConfidence;
        public readonly TextType TextType;

        public ExtractedValue(
            string value,
            string unformattedValue,
            ContentReference reference,
            ImmutableArray<DerivedField> derivedFields,
            ImmutableArray<DataPoint> components,
            float confidence,
            bool operatorConfirmed,
            float ocrConfidence,
            TextType textType)
        {
            // An empty or null Value marks a composite value, whose content lives in Components
            // instead of in text.
            var isStandalone = string.IsNullOrEmpty(value);

            // Only two forms are allowed: a non-empty Value with no components, or an empty Value
            // with at least one component. For example, Value "12.50" with one component fails,
            // and Value "" with no components also fails.
            Check.Condition(isStandalone && components.Any() || !isStandalone && components.IsEmpty,
                "The value must either contain a textual value or have components, not both");

            // Derived fields are allowed only alongside a non-empty Value.
            Check.Condition(isStandalone && derivedFields.IsEmpty || !isStandalone,
                "A value with no textual value cannot have derived fields");

            // Both confidences must lie in the closed range from -1 to 1. ComputeOcrConfidence
            // returns -1 when there is no reference.
            Check.Condition(-1.0f <= confidence && confidence <= 1.0f,
                "Confidence must be between -1 and 1");

            Check.Condition(-1.0f <= ocrConfidence && ocrConfidence <= 1.0f,
                "OCR confidence must be between -1 and 1");

            Value = value;
            UnformattedValue = unformattedValue;
            Reference = reference;
            DerivedFields = derivedFields;
            Components = components;
            Confidence = confidence;
            OperatorConfirmed = operatorConfirmed;
            OcrConfidence = ocrConfidence;
            TextType = textType;
        }

        /// <summary>
        /// Shorter overload for callers that have no unformatted value: it passes string.Empty for
        /// that value and defaults TextType to Unknown.
        /// </summary>
        public ExtractedValue(
            string value,
            ContentReference reference,
            ImmutableArray<DerivedField> derivedFields,
            ImmutableArray<DataPoint> components,
            float confidence,
            bool operatorConfirmed,
            float ocrConfidence,
            TextType textType = TextType.Unknown)
            :
            this(value, string.Empty, reference, derivedFields, components, confidence, operatorConfirmed, ocrConfidence, textType)
        {
        }

        /// <summary>
        /// Marks the value as operator confirmed and raises both confidences to 1, keeping the
        /// text, reference, derived fields and components unchanged.
        /// </summary>
        public ExtractedValue AsConfirmed()
        {
            return new ExtractedValue(
                Value,
                UnformattedValue,
                Reference,
                DerivedFields,
                Components,
                1.0f,
                true,
                1.0f,
                TextType);
        }

        /// <summary>
        /// The constructor checks run again, so giving components to a value whose Value is
        /// non-empty fails.
        /// </summary>
        public ExtractedValue WithComponents(ImmutableArray<DataPoint> components)
        {
            return new ExtractedValue(
                Value,
                UnformattedValue,
                Reference,
                DerivedFields,
                components,
                Confidence,
                OperatorConfirmed,
                OcrConfidence,
                TextType);
        }

        public ExtractedValue WithReference(ContentReference reference)
        {
            return new ExtractedValue(
                Value,
                UnformattedValue,
                reference,
                DerivedFields,
                Components,
                Confidence,
                OperatorConfirmed,
                OcrConfidence,
                TextType);
        }

        /// <summary>
        /// An empty value fails the constructor check unless Components is non-empty, and a
        /// non-empty value fails if Components is non-empty.
        /// </summary>
        public ExtractedValue WithValue(string value)
        {
            return new ExtractedValue(
                value,
                UnformattedValue,
                Reference,
                DerivedFields,
                Components,
                Confidence,
                OperatorConfirmed,
                OcrConfidence,
                TextType);
        }

        /// <summary>
        /// Both new confidences must still lie between -1 and 1, or the constructor check fails.
        /// </summary>
        public ExtractedValue WithConfidences(float confidence, float ocrConfidence)
        {
            return new ExtractedValue(
                Value,
                UnformattedValue,
                Reference,
                DerivedFields,
                Components,
                confidence,
                OperatorConfirmed,
                ocrConfidence,
                TextType);
        }

        /// <summary>
        /// Always creates a text value with no derived fields and no components, so value must be
        /// non-empty to pass the constructor checks.
        /// </summary>
        public static ExtractedValue AutomaticValue(
            TokenizedDocument document,
            string value,
            ContentReference reference,
            float confidence,
            string unformattedValue = "")
        {
            return new ExtractedValue(
                value,
                unformattedValue,
                reference,
                ImmutableArray<DerivedField>.Empty,
                ImmutableArray<DataPoint>.Empty,
                confidence,
                operatorConfirmed: false,
                ocrConfidence: ComputeOcrConfidence(document, reference),
                textType: TextType.Text);
        }

        private static float ComputeOcrConfidence(TokenizedDocument document, ContentReference reference)
        {
            // With no reference there are no boxes to look up, so -1 is returned.
            if (reference == null)
            {
                return -1;
            }

            // Flattens every word on every page, section and word group into a map from box to OCR
            // confidence. Grouping by box first keeps only the first word for each box, so
            // ToDictionary never meets a duplicate key.
            var documentWords = document.Pages.SelectMany(p => p.Sections.SelectMany(s => s.WordGroups.SelectMany(wg => wg.Words)))
                                        .GroupBy(w => w.Box).Select(w => w.FirstOrDefault())
                                        .ToDictionary(w => w.Box, w => w.OcrConfidence);

            // Returns the lowest confidence among the words whose box exactly matches one of the
            // reference's token boxes; boxes with no matching word are skipped. For example, token
            // boxes that match words with confidences 0.9 and 0.7 give 0.7.
            return reference.Tokens
                            .SelectMany(t => t.Boxes)
                            .Where(b => documentWords.ContainsKey(b))
                            .Select(b => documentWords[b])
                            .Min();
        }
    }
}
