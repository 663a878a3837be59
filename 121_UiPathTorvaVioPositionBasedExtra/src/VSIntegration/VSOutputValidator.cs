/*
 * Validates the page matching info in extracted template data. For each page it checks every
 * evidence field with tokens on that page: the tokens must belong to that page's evidence field,
 * the first token group must have at least five boxes, and no word under them may sit in a rotated
 * section. A later page that has other field tokens but no evidence fails, and evidence on the
 * first page is always required. The first rule broken decides the localized message, and checking
 * stops there.
 */
using System.Linq;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Data.Extraction;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.VSIntegration.Mappers;
using UiPath.TorvaVio.Utils;
using Resources = UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Properties.TemplateManager;

namespace UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.VSIntegration
{
    internal static class VSOutputValidator
    {
        /// <summary>
        /// Compared with the box count of only the first token group found on a page.
        /// </summary>
        private const int MinNumberOfTokensInEvidence = 5;

        /// <returns>True if valid, false if not</returns>
        public static bool IsExtractedDataValid(
            ExtractedData result,
            TokenizedDocument tokenizedDocument,
            out string localizedErrorMessage)
        {
            Check.NotNull(result, nameof(result));
            Check.NotNull(tokenizedDocument, nameof(tokenizedDocument));

            // Set only after evidence on page index 0 passes every check.
            bool containsPage0 = false;

            foreach (var page in tokenizedDocument.Pages)
            {
                bool hasEvidenceOnThisPage = false;
                foreach (var field in result.LogicalDocument.Fields)
                {
                    int pageOfEvidence;
                    if (IntegrationConventions.TryParseEvidenceFieldId(field.FieldId, out pageOfEvidence))
                    {
                        // Collects the tokens of all values of this evidence field, keeping only
                        // those on the current page.
                        var valueTokens = field.Values.SelectMany(v => v.Reference.Tokens)
                            .Where(t => t.Page == page.PageIndex).ToArray();
                        if (valueTokens.Any())
                        {

                            // Example: the evidence field for page index 1 has tokens on page
                            // index 0, so the message reports page 2 and page 1.
                            if (page.PageIndex != pageOfEvidence)
                            {
                                localizedErrorMessage = string.Format(Resources.PageEvidenceFromWrongPage, (pageOfEvidence + 1), (page.PageIndex + 1));
                                return false;
                            }

                            // Only the first group is counted, so 4 boxes there fails even if a
                            // later group holds more.
                            var boxes = valueTokens.First().Boxes;
                            if (boxes.Length < MinNumberOfTokensInEvidence)
                            {
                                localizedErrorMessage = string.Format(
                                    Resources.NotEnoughTokensInEvidence, pageOfEvidence + 1, MinNumberOfTokensInEvidence);
                                return false;
                            }

                            int rotationAngle;
                            if (ContainsRotatedTokens(valueTokens, page, out rotationAngle))
                            {
                                localizedErrorMessage = string.Format(
                                    Resources.MatchingInfoContainsRotatedWords, pageOfEvidence + 1, rotationAngle);
                                return false;
                            }

                            if (page.PageIndex == 0)
                            {
                                containsPage0 = true;
                            }

                            hasEvidenceOnThisPage = true;
                        }
                    }
                }

                bool hasOtherFieldsWithTokensOnThisPage =
                    result.LogicalDocument.Fields
                        .Where(f => !IntegrationConventions.IsEvidenceFieldId(f.FieldId))
                        // The Table field doesn't hold any tokens. They can be found in the subfields
                        .SelectMany(f => f.FieldType == FieldType.Table
                            ? f.Values.SelectMany(value => (value.Components.SelectMany(headAndBody => headAndBody.Values)).SelectMany(rows => rows.Components.SelectMany(cells => cells.Values)))
                            : f.Values)
                        .SelectMany(v => v.Reference.Tokens)
                        .Where(t => t.Page == page.PageIndex)
                        .Any();

                // Page 0 is skipped here because it is checked through containsPage0 after the
                // loop. Example: page index 2 with another field's token but no evidence gives a
                // message naming page 3.
                if (!hasEvidenceOnThisPage && page.PageIndex > 0 && hasOtherFieldsWithTokensOnThisPage)
                {
                    localizedErrorMessage = string.Format(Resources.MissingPageMatchingInfo, page.PageIndex + 1);
                    return false;
                }
            }

            // This also fails when the document has no pages, since the loop never sets the flag.
            if (!containsPage0)
            {
                localizedErrorMessage = string.Format(Resources.MatchingInfoForPage1IsMandatory, MinNumberOfTokensInEvidence);
                return false;
            }

            localizedErrorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// Checks every box in every token group and stops at the first box with a word under it in
        /// a section whose rotation is not None, returning that section's angle. Boxes with no word
        /// under them are ignored, and the angle is 0 when nothing is found.
        /// </summary>
        private static bool ContainsRotatedTokens(ValueTokens[] valueTokens, TokenizedPage page, out int rotationAngle)
        {
            foreach (var box in valueTokens.SelectMany(f => f.Boxes))
            {
                var (word, parentSection) = page.GetWordAndBelongingSectionUnderBox(box);

                if (word != null && parentSection.Rotation != Rotation.None)
                {
                    rotationAngle = parentSection.Rotation.GetRotationAngle();
                    return true;
                }
            }

            rotationAngle = 0;
            return false;
        }
    }
}
