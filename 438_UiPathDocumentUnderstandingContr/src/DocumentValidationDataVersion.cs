/*
 * Lists the version strings defined for validation data, from 1.0 through 1.3, two more than
 * classification data has.
 */
namespace UiPath.DocumentUnderstanding.Contracts
{
    public static class DocumentValidationDataVersion
    {
        public const string Version1Dot0 = "1.0";

        public const string Version1Dot1 = "1.1";

        public const string Version1Dot2 = "1.2";

        public const string Version1Dot3 = "1.3";
    }
}
