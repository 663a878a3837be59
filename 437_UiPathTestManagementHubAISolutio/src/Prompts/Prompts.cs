/*
 * Holds the fixed prompt entries that prompt options point to.
 */
using UiPath.TestManagementHub.AISolutions.Abstractions.DTOs;

namespace UiPath.TestManagementHub.AISolutions.Abstractions.Prompts
{
    public static class Prompts
    {
        /// <summary>
        /// Two Insights entries share one category and are told apart by their subcategory.
        /// </summary>
        private const string _category_Insights = "Insights";
        private const string _subCategory_AutomatedTestCaseRobotLogErrorAnalysis = "AutomatedTestCaseRobotLogErrorAnalysis";
        private const string _subCategory_ManualTestCaseLogErrorAnalysis = "ManualTestCaseLogErrorAnalysis";

        private const string _category_GenerateTestCases = "GenerateTestCases";

        /// <summary>
        /// Each entry is created once and shared by every caller, and its setters are public. As a
        /// result, changing Category or SubCategory on an entry affects every user of that entry.
        /// </summary>
        public static PromptDto Insights_AutomatedTestCaseRobotLogErrorAnalysis { get; } = new PromptDto
        {
            Category = _category_Insights,
            SubCategory = _subCategory_AutomatedTestCaseRobotLogErrorAnalysis,
        };

        public static PromptDto Insights_ManualTestCaseLogErrorAnalysis { get; } = new PromptDto
        {
            Category = _category_Insights,
            SubCategory = _subCategory_ManualTestCaseLogErrorAnalysis,
        };

        /// <summary>
        /// Only the category is set, so SubCategory stays null for this entry.
        /// </summary>
        public static PromptDto GenerateTestCases { get; } = new PromptDto
        {
            Category = _category_GenerateTestCases,
        };
    }
}
