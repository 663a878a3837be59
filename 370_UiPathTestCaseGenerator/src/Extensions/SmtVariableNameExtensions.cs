using UiPath.TestCaseGenerator.Models;

namespace UiPath.TestCaseGenerator.Extensions
{
    /// <summary>
    /// A variable's name in the solver is its workflow's name, a dot and its own name, so the same
    /// name in two workflows stays two variables.
    /// </summary>
    public static class SmtVariableNameExtensions
    {
        public static string GetFullyQualifiedVariableName(this string variableName, SmtWorkflow workflow) => $"{workflow.Name}.{variableName}";

        public static string GetSimpleName(this string fullyQualifiedName, SmtWorkflow workflow)
        {
            var prefix = workflow.Name + ".";
            return fullyQualifiedName.StartsWith(prefix) ? fullyQualifiedName.Substring(prefix.Length) : fullyQualifiedName;
        }
    }
}
