/*
 * Turns the text of a field into a yes/no answer by looking for configured synonyms, and scores
 * how sure that answer is. Both methods match synonyms case-insensitively. An answer is given only
 * when synonyms from one side match and none from the other do. The confidence is zero when both
 * sides or neither side match.
 */
using System;
using UiPath.TorvaVio.Utils;
using System.Linq;

namespace UiPath.TorvaVio.PositionBasedExtraction.Extraction
{
    internal class BooleanFieldInterpreter : IBooleanFieldInterpreter
    {
        /// <summary>
        /// Checkbox glyphs; if the space-stripped text contains either one, a decided answer gets
        /// confidence 1.
        /// </summary>
        private static readonly string s_checkboxChecked = '☒'.ToString();
        private static readonly string s_checkboxUnChecked = '☐'.ToString();
        private readonly string[] _synonymsForYes;
        private readonly string[] _synonymsForNo;

        public BooleanFieldInterpreter(string[] synonymsForYes, string[] synonymsForNo) {
            Check.NotNull(synonymsForYes, nameof(synonymsForYes));
            Check.NotNull(synonymsForNo, nameof(synonymsForNo));
            _synonymsForYes = synonymsForYes;
            _synonymsForNo = synonymsForNo;
        }

        /// <summary>
        /// Returns "Yes" or "No" only when synonyms of just one side occur in the text; both or
        /// neither give null, so text holding a yes and a no synonym stays undecided.
        /// </summary>
        public string ExtractBooleanResult(string text) {
            bool containsYesSynonym = _synonymsForYes.Any(s => MatchingUtils.Contains(text, s, StringComparison.OrdinalIgnoreCase));
            bool containsNoSynonym = _synonymsForNo.Any(s => MatchingUtils.Contains(text, s, StringComparison.OrdinalIgnoreCase));

            if (containsYesSynonym && !containsNoSynonym) {
                return "Yes";
            } 
            if (containsNoSynonym && !containsYesSynonym) {
                return "No";
            }

            return null;
        }

        public float GetExtractionConfidence(string text) {
            // Spaces are removed before matching, so the length ratio below counts only non-space
            // characters.
            text = text.Replace(" ", "");

            string[] matchingYesSynonyms = _synonymsForYes.Where(s => MatchingUtils.Contains(text, s, StringComparison.OrdinalIgnoreCase)).ToArray();
            string[] matchingNoSynonyms = _synonymsForNo.Where(s => MatchingUtils.Contains(text, s, StringComparison.OrdinalIgnoreCase)).ToArray();
            bool containsYesSynonym = matchingYesSynonyms.Any();
            bool containsNoSynonym = matchingNoSynonyms.Any();

            if (containsYesSynonym && containsNoSynonym || (!containsYesSynonym && !containsNoSynonym)) {
                return 0;
            }
            if (text.Contains(s_checkboxChecked) || text.Contains(s_checkboxUnChecked)) {
                return 1;
            }
            
            // Confidence is the length of the longest matching synonym over the compacted text
            // length; with synonym "yes", text "Yes" gives 3/3 = 1, while "Yes please" becomes
            // "Yesplease" and gives 3/9 ≈ 0.33.
            return (containsYesSynonym ? matchingYesSynonyms.Max(m => m.Length) : matchingNoSynonyms.Max(m => m.Length))
                   / (float) text.Length;
        }
    }
}
