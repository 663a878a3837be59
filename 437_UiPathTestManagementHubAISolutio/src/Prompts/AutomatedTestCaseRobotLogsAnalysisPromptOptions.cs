/*
 * Prompt options for analyzing automated test case robot logs. The constructor turns the log
 * entries into one JSON string and places it in the user prompt under the RobotLogs placeholder.
 * Prompt selects the Insights robot-log analysis entry.
 */
using System.Collections.Generic;
using UiPath.TestManagementHub.AISolutions.Abstractions.DTOs;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;

namespace UiPath.TestManagementHub.AISolutions.Abstractions.Prompts
{
    public sealed class AutomatedTestCaseRobotLogsAnalysisPromptOptions : PromptOptions
    {
        private const string PlaceholderRobotLogs = "RobotLogs";

        public AutomatedTestCaseRobotLogsAnalysisPromptOptions(IEnumerable<RobotLogDto> input)
        {
            // PropertiesToSerialize is read during construction. This works because the property
            // is expression-bodied and depends on no instance field, and each read builds a fresh
            // dictionary. Only Message is listed, so the rest of each log entry's fields are left
            // out of the string given to SelectiveSerializeToJson.
            UserPromptProperties = new Dictionary<string, string>
            {
                [PlaceholderRobotLogs] = input.SelectiveSerializeToJson(PropertiesToSerialize[PlaceholderRobotLogs]),
            };
        }

        public override PromptDto Prompt => Prompts.Insights_AutomatedTestCaseRobotLogErrorAnalysis;
        public override IDictionary<string, string> UserPromptProperties { get; }
        /// <summary>
        /// This property is never assigned, so it reads null for this prompt.
        /// </summary>
        public override IDictionary<string, string> SystemPromptProperties { get; }

        protected override IDictionary<string, List<string>> PropertiesToSerialize => new Dictionary<string, List<string>>
        {
            { PlaceholderRobotLogs, ["Message"] },
        };
    }
}
