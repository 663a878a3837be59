/*
 * Checks designer input: confidence must be an integer from 0 to 100 inclusive, and a mapped id
 * must be empty or wrapped in double quotes.
 */
namespace UiPath.IntelligentOCR.Activities.Design.Utils
{
    internal static class ValidationUtils
    {
        public const int MinConfidenceValue = 0;
        public const int MaxConfidenceValue = 100;

        public static bool ValidateMinimumConfidence(string minimumConfidence)
        {
            return int.TryParse(minimumConfidence, out int confidence) && confidence >= MinConfidenceValue && confidence <= MaxConfidenceValue;
        }

        public static bool ValidateMappedId(string mappedId)
        {
            // A lone quote character passes, since it both starts and ends with one.
            return string.IsNullOrEmpty(mappedId) || (mappedId.StartsWith("\"") && mappedId.EndsWith("\""));
        }
    }
}
