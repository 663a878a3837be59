/*
 * Names the two version strings defined for classification data.
 */
namespace UiPath.DocumentUnderstanding.Contracts
{
    public static class DocumentClassificationDataVersion
    {
        public const string Version1Dot0 = "1.0";

        public const string Version1Dot1 = "1.1";
    }
}
