/*
 * Flags an Invoke Workflow File activity whose workflow file argument names a file the project
 * lists as ignored. Inspect runs once per activity model and finds the argument whose display name
 * equals the localized workflow file name text. It strips the first and last characters from that
 * argument's expression and compares the result with each ignored file using PathComparer.Equals.
 * The first match produces one error message; every other case, including other activity types,
 * gives no errors.
 */
namespace UiPath.Studio.RulesLibrary.Rules.Usage
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Reflection;
    using System.Resources;
    using Core.Activities;
    using Studio.Analyzer.Models;
    using Studio.Activities.Api.Analyzer.Rules;
    using UiPath.Activities.System.Design.Rules.Helpers;
    using UiPath.Activities.System.Design.Properties;
    using UiPath.Activities.System.Design.Utils;

    public class PrivateFileInvokeRule
    {
        private const string RuleId = "SY-USG-013";
        private const TraceLevel DefaultErrorLevel = TraceLevel.Error;
        private const string argumentDisplayName = "WorkflowFileName";
        private const string resourceManagerBaseName = "UiPath.Activities.System.Properties.UiPath.System.Activities";

        internal static Rule<IActivityModel> Get()
        {
            var rule = new Rule<IActivityModel>(UiPath_System_Activities_Design.SY_USG_013_Name, RuleId, Inspect)
            {
                RecommendationMessage = UiPath_System_Activities_Design.SY_USG_013_Recommendation,
                DefaultErrorLevel = DefaultErrorLevel
            };

            return rule;
        }

        private static InspectionResult Inspect(IActivityModel activityModel, Rule ruleInstance)
        {
            // The type is matched by assembly-qualified name, so only that exact
            // InvokeWorkflowFile type is inspected.
            if (activityModel.Type == typeof(InvokeWorkflowFile).AssemblyQualifiedName)
            {
                foreach (var arg in activityModel.GetActivityAllLevelsArguments())
                {
                    // The display name is looked up in the resource set for the current UI
                    // culture, so the comparison follows the same localization as the resource
                    // strings.
                    ResourceManager rm = new ResourceManager(resourceManagerBaseName, typeof(UiPath.Activities.System.Properties.UiPath_System_Activities).Assembly);
                    var argName = rm.GetString(argumentDisplayName);
                    if (arg.DisplayName == argName)
                    {
                        // Expressions shorter than two characters cannot hold a quoted literal, so
                        // they are skipped.
                        if (arg.DefinedExpression == null || arg.DefinedExpression.Length < 2)
                        {
                            continue;
                        }

                        //removed the double quotes
                        var argFile = arg.DefinedExpression.Substring(1, arg.DefinedExpression.Length - 2);
                        // With no context, no project or no ignored-file list, this argument is
                        // skipped.
                        var ignoredFiles = activityModel.Context?.Project?.IgnoredFiles;
                        if (ignoredFiles == null)
                        {
                            continue;
                        }

                        foreach (var ignoredFile in ignoredFiles)
                        {
                            // For example, the expression "\"Flows/Main.xaml\"" becomes
                            // Flows/Main.xaml, which on Windows matches an ignored entry
                            // Flows\Main.xaml.
                            if (PathComparer.Equals(argFile, ignoredFile))
                            {
                                // Returns on the first match, so at most one message is reported
                                // per activity; the message shows the expression with its quotes.
                                return new InspectionResult
                                {
                                    ErrorLevel = ruleInstance.ErrorLevel,
                                    HasErrors = true,
                                    RecommendationMessage = ruleInstance.RecommendationMessage,
                                    Messages = new List<string>
                                    {
                                        string.Format(UiPath_System_Activities_Design.SY_USG_013_ErrorFormat,
                                            arg.DefinedExpression, activityModel.DisplayName)
                                    }
                                };
                            }
                        }
                    }
                }
            }

            return new InspectionResult
            {
                HasErrors = false,
            };
        }
    }
}
