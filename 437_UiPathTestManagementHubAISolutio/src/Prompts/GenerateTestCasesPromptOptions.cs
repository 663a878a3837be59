/*
 * Prompt options for generating test cases from a requirement. The requirement's description and
 * attachment text fill two user-prompt placeholders, and Prompt selects the GenerateTestCases
 * entry.
 */
using System.Collections.Generic;
using UiPath.TestManagementHub.AISolutions.Abstractions.DTOs;

namespace UiPath.TestManagementHub.AISolutions.Abstractions.Prompts
{
    public sealed class GenerateTestCasesPromptOptions : PromptOptions
    {
        private const string ReuqirementDescription = "PLACE_HOLDER_REQ_DESC";
        private const string RequirementAttachment = "PLACE_HOLDER_REQ_ATT";

        public GenerateTestCasesPromptOptions(string description, string attachment)
        {
            // Both values go into the dictionary as given, so a null description or attachment is
            // stored as a null value under its key.
            UserPromptProperties = new Dictionary<string, string>
            {
                [ReuqirementDescription] = description,
                [RequirementAttachment] = attachment
            };
        }

        public override PromptDto Prompt => Prompts.GenerateTestCases;
        public override IDictionary<string, string> UserPromptProperties { get; }
        /// <summary>
        /// This property is never assigned and reads null. PropertiesToSerialize is not overridden
        /// either, so it keeps the base value.
        /// </summary>
        public override IDictionary<string, string> SystemPromptProperties { get; }
    }
}
