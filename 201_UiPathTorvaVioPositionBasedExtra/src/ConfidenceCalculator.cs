using System;
using System.Collections.Immutable;
using System.Linq;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.TorvaVio.PositionBasedExtraction.Extraction;
using UiPath.TorvaVio.PositionBasedExtraction.Matching;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.PositionBasedExtraction
{
	/// <summary>
	/// All confidences here are 0–1 values. A field's final score is its own evidence scaled by the
	/// page and document scores.
	/// </summary>
	static class ConfidenceCalculator
	{
		/// <summary>
		/// Because it's a simple average there's no need for normalized weights.
		/// Supposing we have m text fields assigned from a pool, each weight would have to be: 1/m.
		/// </summary>
		public static float CalculatePageLevelConfidence(ImmutableArray<WordMatch> matchedWords, int evidenceLength)
		{
			// Measure the original text contained by the matches.
			int matchLength = matchedWords.Sum((m) => m.TokenTemplate.Text.Length);

			/* The length of text edited (removed or added) to obtain the text extracted is at most as high as the length of the whole text.
				* Smaller number of edits should lead to a higher confidence.
				*/
			int charEdits = Math.Min(matchLength, matchedWords.Sum((m) => m.Distance));
			// Example: 20 template characters with 5 edits give 15/20 = 0.75. Edits are capped at
			// matchLength above, so this never goes negative.
			float charCoverage = (float)(matchLength - charEdits) / matchLength;

			// Measure the size of the evidence extracted contained by the whole.
			float wordCoverage = (float)matchedWords.Length / evidenceLength;

			// Average between similarity and coverage.
			return (charCoverage + wordCoverage) / 2;
		}

		public static float CalculateExtractedFieldConfidence(float pureFieldLevelConfidence, float pageLevelConfidence, float documentLevelConfidence)
		{
			Check.Condition(0 <= pureFieldLevelConfidence && pureFieldLevelConfidence <= 1, nameof(pureFieldLevelConfidence));
			Check.Condition(0 <= pageLevelConfidence && pageLevelConfidence <= 1, nameof(pageLevelConfidence));
			Check.Condition(0 <= documentLevelConfidence && documentLevelConfidence <= 1, nameof(documentLevelConfidence));

			// Page and document confidences are averaged, then scaled by the field's own evidence.
			// Example: field 0.8, page 0.6, document 1.0 gives 0.8 * 0.8 = 0.64. The result stays
			// within 0–1 because every input is checked to lie in that range.
			return pureFieldLevelConfidence * (documentLevelConfidence + pageLevelConfidence) / 2;
		}

		public static float CalculateExtractedFieldConfidence(
			FieldType fieldType,
			string originalExtractedText,
			float areaCoveragePercentage,
			float pageLevelConfidence,
			float documentLevelConfidence,
			IBooleanFieldInterpreter booleanFieldInterpreter)
		{
			Check.Condition(0 <= areaCoveragePercentage && areaCoveragePercentage <= 1, nameof(areaCoveragePercentage));
			Check.Condition(0 <= pageLevelConfidence && pageLevelConfidence <= 1, nameof(pageLevelConfidence));
			Check.Condition(0 <= documentLevelConfidence && documentLevelConfidence <= 1, nameof(documentLevelConfidence));
			Check.NotNull(booleanFieldInterpreter, nameof(booleanFieldInterpreter));

			// Boolean fields take their confidence from how well the text reads as yes/no, so area
			// coverage is ignored for them. The interpreter's result must lie in 0–1, or the check
			// in the overload below throws.
			var pureFieldLevelConfidence = fieldType == FieldType.Boolean
				 ? booleanFieldInterpreter.GetExtractionConfidence(originalExtractedText)
				 : areaCoveragePercentage;

			return CalculateExtractedFieldConfidence(pureFieldLevelConfidence, pageLevelConfidence, documentLevelConfidence);
		}
	}
}
