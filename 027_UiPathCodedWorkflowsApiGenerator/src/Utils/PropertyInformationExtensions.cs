/*
 * Turns reflected properties into display metadata and argument names. BuildPropertyInformation
 * reads two attributes through dynamic member access and returns null when either attribute is
 * missing or any member read fails. Both ToArgumentName overloads pass their name through one
 * shared keyword replacement table. IsEligibleProperty checks properties against a list of
 * parameter metadata by original name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ReflectionMagic;
using UiPath.CodedWorkflowsApiGenerator.ActivitiesMetadata;
using UiPath.Studio.Workflow.Shared.ActivitiesMetadata;

namespace UiPath.CodedWorkflowsApiGenerator.Utils
{
    internal static class PropertyInformationExtensions
    {
        /// <summary>
        /// Lookups use the default case-sensitive comparer, so only these exact spellings are
        /// replaced. For example, "Case" becomes "CaseValue", while "CASE" is returned unchanged.
        /// </summary>
        private static readonly Dictionary<string, string> ReservedKeywordReplacements = new Dictionary<string, string>
        {
            { "case", "caseValue" },
            { "operator", "operatorValue" },
            { "Case", "CaseValue" },
            { "Operator", "Operatorvalue" },
        };

        /// <summary>
        /// Converts the PropertyInformation name into an argument name by setting the first letter to lower case.
        /// </summary>
        public static string ToArgumentName(this PropertyInformation propertyInformation)
        {
            if (propertyInformation == null || string.IsNullOrEmpty(propertyInformation.Name))
            {
                throw new ArgumentException(nameof(propertyInformation));
            }

            // Only the first character is lowered before the lookup. For example, "Case" becomes
            // "case" and then maps to "caseValue". A one-character name such as "X" gives "x",
            // because Substring(1) returns an empty string.
            return ReplaceReservedKeywords(char.ToLowerInvariant(propertyInformation.Name[0]) + propertyInformation.Name.Substring(1));
        }

        public static string ToArgumentName(this PropertyInfo propertyInfo)
        {
            if (propertyInfo == null || string.IsNullOrEmpty(propertyInfo.Name))
            {
                throw new ArgumentException(nameof(propertyInfo));
            }

            // The original casing is kept, so only a capitalized table entry can match here. For
            // example, "Case" maps to "CaseValue".
            return ReplaceReservedKeywords(propertyInfo.Name);
        }

        /// <summary>
        /// Returns null if the property is not a valid property to display in the UI.
        /// </summary>
        public static PropertyInformation BuildPropertyInformation(this PropertyInfo p)
        {
            // Attributes are matched by the end of their full type name, so any attribute type
            // with that name suffix matches, whatever its namespace.
            dynamic designProperty = p.GetCustomAttributes().FirstOrDefault(a => a.GetType().FullName.EndsWith("DesignPropertyAttribute")).AsDynamic();
            dynamic displayName = p.GetCustomAttributes().FirstOrDefault(a => a.GetType().FullName.EndsWith("LocalizedDisplayNameAttribute")).AsDynamic();
            if (designProperty == null || displayName == null)
            {
                return null;
            }

            // Members are resolved at run time. If a member is absent or cannot be assigned to the
            // target type, the exception is caught and the property is treated as not displayable.
            try
            {
                return new PropertyInformation()
                {
                    IsPrincipal = designProperty.IsPrincipal,
                    IsVisible = designProperty.IsVisible,
                    IsRequired = designProperty.IsRequired,
                    PlaceholderKey = designProperty.Placeholder,
                    OrderIndex = designProperty.RowIdx,
                    ColumnOrder = designProperty.ColumnIdx,
                    DisplayNameKey = displayName.DisplayName,
                    Name = p.Name,
                };
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static string ReplaceReservedKeywords(string argumentName)
        {
            if (ReservedKeywordReplacements.TryGetValue(argumentName, out var replacement))
            {
                return replacement;
            }
            return argumentName;
        }

        public static bool IsEligibleProperty(this PropertyInfo propertyInfo, List<ActivitiesMetadata.ParameterMetadata> parameters)
        {
            // A property is eligible only if at least one parameter has an OriginalName exactly
            // equal to the property name, compared case-sensitively.
            if (parameters.Where(p => p.OriginalName == propertyInfo.Name).Any())
            {
                // A property named "result" in any casing is rejected unless its type is generic.
                // A non-generic Result returns false, while a generic one returns true.
                if (propertyInfo.Name.ToLower() == "result" && !propertyInfo.PropertyType.IsGenericType)
                {
                    return false;
                }

                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
