/*
 * Holds shared constants. AiTestCaseLabel is the label text "ai-generated". The directory and file
 * names together point to prompt text files.
 */
namespace UiPath.TestManagementHub.AISolutions.Abstractions.Constants
{
    public static class AISolutionsConstants
    {
        public const string AiTestCaseLabel = "ai-generated";
        public const string PromptsDirectoryName = "Prompts";
        public const string GenerateTestCasesDirectoryName = "GenerateTestCases";
        public const string SystemPromptFileName = "SystemPrompt.txt";
        public const string UserPromptFileName = "UserPrompt.txt";

        public const int InterceptorOrderNo = 5;
    }
}
