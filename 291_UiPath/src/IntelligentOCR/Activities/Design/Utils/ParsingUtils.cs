/*
 * Turns minimum-confidence text into an integer, falling back to zero when the text is not a valid
 * integer.
 */
using System.Globalization;
namespace UiPath.IntelligentOCR.Activities.Design.Utils
{
    internal static class ParsingUtils
    {
        public const int DefaultMinimumConfidence = 0;

        public static int ParseMinimumConfidence(string minimumConfidence)
        {
            // Parses with the invariant culture, so "75" gives 75, "abc" or null gives 0, and no 0
            // to 100 range is applied.
            if (!int.TryParse(minimumConfidence, NumberStyles.Integer, CultureInfo.InvariantCulture, out int parsedConfidence))
            {
                return DefaultMinimumConfidence;
            }
            return parsedConfidence;
        }
    }
}
