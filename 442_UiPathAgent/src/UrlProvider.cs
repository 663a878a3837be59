/*
 * Builds the robot documentation address for the user's preferred language, recomputed on each
 * read.
 */
using UiPath.Shared;

namespace UiPath.Agent
{
    public static class UrlProvider
    {
        private const string UrlRobotDocumentationFormat = "https://docs.robotvendor.example/robot/lang-{0}";

        public static string UrlRobotDocumentation => string.Format(
            UrlRobotDocumentationFormat,
            UiPathLanguage.GetPreferredLanguage().AsDocumentationUrlCode()
        );
    }
}
