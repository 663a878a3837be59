/*
 * Prompt options for analyzing manual test step logs. The step logs are serialized into one JSON
 * string and placed in the user prompt under the TestStepLogs placeholder. Prompt selects the
 * Insights manual-log analysis entry.
 */
using System.Collections.Generic;
using UiPath.TestManagementHub.AISolutions.Abstractions.DTOs;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.AISolutions.Abstractions.Prompts
{
    public sealed class ManualTestCaseTestStepLogsAnalysisPromptOptions : PromptOptions
    {
        private const string PlaceholderTestStepLogs = "TestStepLogs";

        public ManualTestCaseTestStepLogsAnalysisPromptOptions(IEnumerable<TestStepLogDto> input)
        {
            // A fresh property list is built and read while the constructor runs. The list has
            // Description, ExpectedResult and Comment, and it is handed to
            // SelectiveSerializeToJson, so other fields of each step log stay out of the prompt.
            UserPromptProperties = new Dictionary<string, string>
            {
                [PlaceholderTestStepLogs] = input.SelectiveSerializeToJson(PropertiesToSerialize[PlaceholderTestStepLogs]),
            };
        }

        public override PromptDto Prompt => Prompts.Insights_ManualTestCaseLogErrorAnalysis;
        public override IDictionary<string, string> UserPromptProperties { get; }
        /// <summary>
        /// This property is never assigned, so it reads null.
        /// </summary>
        public override IDictionary<string, string> SystemPromptProperties { get; }

        protected override IDictionary<string, List<string>> PropertiesToSerialize => new Dictionary<string, List<string>>
        {
            { PlaceholderTestStepLogs, ["Description", "ExpectedResult", "Comment"] },
        };
    }
}
