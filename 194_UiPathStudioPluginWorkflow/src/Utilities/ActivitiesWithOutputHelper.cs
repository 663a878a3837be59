using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Utilities
{
    /// <summary>
    /// Activities with outputs: an activity's output argument is auto-filled with a variable named
    /// after the activity's IdRef and the output ("ReadRange_1_DataTable" for the output DataTable of
    /// the activity ReadRange_1). The feature belongs to the modern design experience.
    /// </summary>
    public static class ActivitiesWithOutputHelper
    {
        // The IdRef is "TypeName_N"; the output name follows it after one more underscore.
        private static readonly Regex ActivityOutputExpression =
            new Regex(@"^(?<idRef>(?<type>[A-Za-z_][A-Za-z0-9_]*?)_\d+)_(?<output>[A-Za-z][A-Za-z0-9_]*)$", RegexOptions.Compiled);

        /// <summary>
        /// On when the profile forces the modern design experience or the open project uses it; with
        /// no project open, the user's modern behaviour setting decides.
        /// </summary>
        public static bool IsActivityWithOutputsEnabled(IProjectWrapper projectWrapper, IProfile profile, ISettingsServiceWrapper settingsService)
        {
            if (profile?.GetFlag("ForceModernBehavior") == true)
            {
                return true;
            }

            if (!string.IsNullOrEmpty(projectWrapper?.ProjectPath))
            {
                return projectWrapper.ModernBehavior;
            }

            return settingsService?.GetWorkflowPluginSettings()?.ModernBehavior ?? false;
        }

        /// <summary>
        /// True when the expression is the auto-filled variable of an activity's output; gives the
        /// activity's IdRef, the output's name and the activity's type name.
        /// </summary>
        public static bool IsExpressionActivityOutput(this string expression, out string activityIdRef, out string outputName, out string activityTypeName)
        {
            var match = expression == null ? Match.Empty : ActivityOutputExpression.Match(expression.Trim());
            activityIdRef = match.Success ? match.Groups["idRef"].Value : null;
            outputName = match.Success ? match.Groups["output"].Value : null;
            activityTypeName = match.Success ? match.Groups["type"].Value : null;
            return match.Success;
        }

        /// <summary>
        /// The activity's output arguments that hold an auto-filled variable; with
        /// <paramref name="ownOutputsOnly"/>, only those that hold the variable of this activity's
        /// own output of that name (not one copied from another activity).
        /// </summary>
        public static IEnumerable<ModelProperty> GetAutoFilledOutputProperties(this ModelItem activity, bool ownOutputsOnly = false)
        {
            if (activity == null || !activity.IsActivity())
            {
                return Enumerable.Empty<ModelProperty>();
            }

            var activityIdRef = activity.GetActivityIdRef();
            return activity.Properties
                .Where(property => typeof(OutArgument).IsAssignableFrom(property.PropertyType))
                .Where(property => property.GetExpressionString().IsExpressionActivityOutput(out var idRef, out var outputName, out _)
                    && (!ownOutputsOnly || (idRef == activityIdRef && outputName == property.Name)))
                .ToList();
        }

        /// <summary>
        /// An input that is filled from the variables in scope when its activity is added: a required,
        /// browsable argument that holds no value yet.
        /// </summary>
        public static bool IsAutoFillTargetProperty(this ModelProperty property) =>
            property != null
            && property.IsBrowsable
            && property.Value == null
            && property.Attributes.OfType<RequiredArgumentAttribute>().Any();

        /// <summary>The value type of an output argument (T of OutArgument&lt;T&gt;).</summary>
        public static Type GetOutputUnderlyingType(this ModelProperty property) => property.GetArgumentInnerType();
    }
}
