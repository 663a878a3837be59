/*
 * Fixed names for the mocks folder, mock settings file, mock file name suffix and data variations
 * folder.
 */
namespace UiPath.Studio.Plugin.Workflow.Shared.Mocks
{
    public static class ProWorkflowProjectConstants
    {
        public const string MocksFolderName = "Mocks";
        public const string MockSettingsFileName = "mock_config.json";
        public const string MockFileNameSuffix = "_mock";
        public const string DataVariationsFolderName = ".variations";
    }
}
