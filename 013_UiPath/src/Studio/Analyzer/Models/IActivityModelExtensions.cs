/*
 * Navigation helpers over the Studio analyzer's activity models: they flatten an activity tree,
 * read type and assembly names from the assembly-qualified Type string, and look up arguments and
 * properties by display name. The lookup helpers tolerate null models and null collections, and
 * return null when nothing matches.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.Analyzer.Models
{
    internal static class IActivityModelExtensions
    {
        /// <summary>
        /// Lazily yielded pre-order depth-first walk: a root with children A (which holds A1) and B
        /// gives root, A, A1, B, and a null root gives an empty sequence.
        /// </summary>
        public static IEnumerable<IActivityModel> GetActivities(this IActivityModel activityModel)
        {
            if (activityModel == null)
            {
                yield break;
            }

            yield return activityModel;
            foreach (IActivityModel activity in activityModel.Children)
            {
                foreach (IActivityModel child in activity.GetActivities())
                {
                    yield return child;
                }
            }
        }

        public static IEnumerable<IActivityModel> GetActivities(this IActivityModel activityModel, string assembly)
        {
            return activityModel.GetActivities().Where(activity => activity.IsInAssembly(assembly));
        }

        public static bool IsInAssembly(this IActivityModel activityModel, string assembly)
        {
            return activityModel.GetAssemblyName() == assembly;
        }

        /// <summary>
        /// Takes the text before the first comma, so "Ns.Act, Asm" gives "Ns.Act"; for a Type
        /// without a comma, IndexOf returns -1 and Substring throws.
        /// </summary>
        public static string GetTypeFullName(this IActivityModel activityModel)
        {
            return activityModel.Type.Substring(0, activityModel.Type.IndexOf(','));
        }

        public static string GetAssemblyName(this IActivityModel activityModel)
        {
            // Takes the second comma-separated part, trimmed, so "Ns.Act, Asm" gives "Asm";
            // without a comma, index 1 is out of range and throws.
            return activityModel.Type.Split(',')[1].Trim();
        }

        public static string FormatErrorMessage(this IActivityModel activityModel, string toFormat)
        {
            // The {0} placeholder in toFormat receives the display name.
            return string.Format(toFormat, activityModel.DisplayName);
        }

        public static IArgumentModel? GetArgument(this IActivityModel activityModel, string argumentName)
        {
            // Matches on DisplayName with case-sensitive string equality and returns the first
            // hit, or null when the model, its Arguments or a match is missing.
            return activityModel?.Arguments?.FirstOrDefault(a => Equals(a.DisplayName, argumentName));
        }

        public static IArgumentModel? GetArgument(this IPropertyModel propertyModel, string argumentName)
        {
            return propertyModel?.Arguments?.FirstOrDefault(a => Equals(a.DisplayName, argumentName));
        }

        public static IArgumentModel? GetArgument(this IReadOnlyCollection<IArgumentModel>? arguments, string argumentName)
        {
            return arguments?.FirstOrDefault(a => Equals(a.DisplayName, argumentName));
        }

        public static string? GetArgumentValue(this IReadOnlyCollection<IArgumentModel>? arguments, string argumentName)
        {
            // Returns the matched argument's DefinedExpression, or null when no argument matches.
            return arguments?.FirstOrDefault(a => Equals(a.DisplayName, argumentName))?.DefinedExpression;
        }

        public static IPropertyModel? GetInternalProperty(this IPropertyModel? propertyModel, string propertyName)
        {
            return propertyModel?.InternalProperties?.FirstOrDefault(a => Equals(a.DisplayName, propertyName));
        }

        public static IPropertyModel? GetProperty(this IActivityModel? activityModel, string propertyName)
        {
            return activityModel?.Properties?.FirstOrDefault(a => Equals(a.DisplayName, propertyName));
        }

        public static IPropertyModel? GetProperty(this IPropertyModel? propertyModel, string propertyName)
        {
            return propertyModel?.Properties?.FirstOrDefault(a => Equals(a.DisplayName, propertyName));
        }

        public static string? GetExpressionLanguage(this IActivityModel activityModel) => activityModel.Context?.Project?.ExpressionLanguage;
    }
}
