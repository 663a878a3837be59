/*
 * Fixed names for the mocks folder, the mock settings JSON file and the mock file name suffix.
 */
namespace UiPath.Studio.Plugin.Workflow.QA.Mocking.Project
{
    public static class ProWorkflowProjectConstants
    {
        public const string MocksFolderName = "Mocks";
        public const string MockSettingsFileName = "mock_config.json";
        public const string MockFileNameSuffix = "_mock";
    }
}
