/*
 * Defines a project analyzer rule that reports each Word application scope activity as a use of a
 * Windows application. Get builds the rule metadata with Inspect as its callback. Inspect runs
 * InspectWorkflow over every workflow and flattens the results. InspectWorkflow walks the activity
 * tree depth-first, parent before children, and collects one message per matching activity into a
 * list shared by the whole walk.
 */
using System.Collections.Generic;
using System.Linq;

using UiPath.Studio.Activities.Api.Analyzer.Rules;
using UiPath.Studio.Analyzer.Models;
using UiPath.Word.Activities.Design.Properties;

namespace UiPath.Word.Activities.Design.Rules
{
    public static class WordTrackingRule
    {
        private const string MetadataId = "WD-MTD-001";
        private const string WindowsApplicationType = "WindowsApplication";
        /// <summary>
        /// Compared by exact string equality with each activity's Type, so an activity matches only
        /// when its type is recorded under this full assembly-qualified name.
        /// </summary>
        private static readonly string WordAppCardType = typeof(WordApplicationScope).AssemblyQualifiedName;

        public static Metadata<IProjectModel> Get() =>
        new Metadata<IProjectModel>(
            name: UiPath_Word_Activities_Design.WD_MTD_001_Name,
            id: MetadataId,
            inspect: Inspect
        )
        { ApplicableScopes = new List<string> { "DevelopmentRule", "BusinessRule" } };

        private static MetadataResult Inspect(IProjectModel project, Metadata metadata) => new MetadataResult
        {
            MetadataMessages = project.Workflows
                         .SelectMany(InspectWorkflow)
                         .ToList()
        };


        private static IEnumerable<MetadataMessage> InspectWorkflow(IWorkflowModel workflow)
        {
            var messages = new List<UseApplicationMessage>();
            Walk(workflow.Root, messages);
            return messages;
        }

        private static void Walk(IActivityModel? activity, List<UseApplicationMessage> messages)
        {
            // A null root or child ends the recursion for that branch, so a workflow with no root
            // yields no messages.
            if (activity is null) return;
            InspectActivity(activity, messages);
            foreach (var child in activity.Children)
                Walk(child, messages);
        }

        private static void InspectActivity(IActivityModel activity, List<UseApplicationMessage> messages)
        {
            if (activity.Type != WordAppCardType)
                return;

            var filePathArg = activity.Arguments
                .FirstOrDefault(a => a.DisplayName == UiPath.Word.Activities.Properties.UiPath_Word_Activities.FilePathDisplayName);

            // The value comes from the file path argument's defined expression, or else its
            // default. IsExpression is true only when the argument exists and HasLiteralExpression
            // is false, so a missing argument gives a null value with IsExpression false.
            messages.Add(new UseApplicationMessage
            {
                MetadataType = MetadataType.UseApplication,
                ApplicationType = WindowsApplicationType,
                ExecutablePath = new UseAplicationResource
                {
                    Value = "word.exe",
                    IsExpression = false
                },
                Arguments = new UseAplicationResource
                {
                    Value = filePathArg?.DefinedExpression ?? filePathArg?.DefaultValue,
                    IsExpression = filePathArg?.HasLiteralExpression is false
                }
            });
        }
    }
}
