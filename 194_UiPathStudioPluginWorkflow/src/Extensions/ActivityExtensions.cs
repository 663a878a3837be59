/*
 * Extension methods that read Windows Workflow activities: the variables declared on a scope, the
 * text of an expression activity, and the activity tree in flat or direct-child form. Variable
 * lookups go through GetVariableCollection, which knows Sequence, Flowchart and the business
 * sequence type and returns null for anything else, so callers treat null as "no variables".
 * Internal members of Activity such as Parent are read by reflection, and each PropertyInfo is
 * cached in a static field on first use. GetFlatList caches workflow metadata first so
 * WorkflowInspectionServices can enumerate children, then walks the tree depth-first.
 */
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Statements;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using ReflectionMagic;
using UiPath.Studio.Plugin.Workflow.Project;
using UiPath.Studio.Plugin.Workflow.Utilities;

namespace UiPath.Studio.Plugin.Workflow.Extensions
{
    internal static class ActivityExtensions
    {
        public static Collection<Variable> GetVariableCollection(this Activity activity)
        {
            if (activity is Sequence sequence)
                return sequence.Variables;
            if (activity is Flowchart flowchart)
                return flowchart.Variables;
            // The business sequence type is only known at run time, so its Variables property is
            // read dynamically and RealObject unwraps the underlying collection.
            if (activity.IsBusinessSequence())
                return activity.AsDynamic().Variables.RealObject;

            return null;
        }

        public static bool IsBusinessSequence(this Activity activity)
        {
            // Exact type match: a subclass of the business sequence type is not counted, and null
            // gives false.
            return activity != null && activity.GetType() == BusinessProjectConstants.GetBusinessSequenceType();
        }

        public static bool TryGetVariableDefaultExpression(this Activity activity, string variableName, out string expression)
        {
            // Name comparison is ordinal and case-sensitive; a scope with no variable collection
            // makes this null and the method returns false.
            var matchingVariable = GetVariableCollection(activity)?.FirstOrDefault(v => v.Name == variableName);
            if (matchingVariable != null)
            {
                // Returns true whenever the variable exists, whatever expression text it yields.
                expression = matchingVariable.GetDefaultExpression();
                return true;
            }

            expression = null;
            return false;
        }

        public static IEnumerable<string> GetVariablesNamesByTypeName(this Activity activity, string typeName)
        {
            // Type.GetType returns null for a name it cannot resolve, and the filter below uses
            // exact type equality, so "System.String" matches Variable<string> but a derived type
            // never matches a base type name.
            var type = Type.GetType(typeName);

            var availableVariables = GetVariableCollection(activity)?
                                        .Where(v => v.Type == type)
                                        .Select(v => v.Name);

            // Activities that declare no variables give an empty sequence rather than null.
            if (availableVariables == null)
                availableVariables = Enumerable.Empty<string>();

            return availableVariables;
        }

        /// <summary>
        /// Lazily filled by the ??= accessors below; two threads reaching the first use together
        /// may both reflect, but they store the same PropertyInfo.
        /// </summary>
        private static PropertyInfo _activityParentProperty;
        private static PropertyInfo _activityChildrenProperty;
        private static PropertyInfo _activityDelegatesProperty;
        private static PropertyInfo _activityIsMetadataCachedProperty;

        private static PropertyInfo ActivityParentProperty =>
            _activityParentProperty ??= typeof(Activity).GetProperty("Parent", BindingFlags.NonPublic | BindingFlags.Instance);

        private static PropertyInfo ActivityChildrenProperty =>
            _activityChildrenProperty ??= typeof(Activity).GetProperty("Children", BindingFlags.NonPublic | BindingFlags.Instance);

        private static PropertyInfo ActivityDelegatesProperty =>
            _activityDelegatesProperty ??= typeof(Activity).GetProperty("Delegates", BindingFlags.NonPublic | BindingFlags.Instance);

        private static PropertyInfo ActivityIsMetadataCachedProperty =>
            _activityIsMetadataCachedProperty ??= typeof(Activity).GetProperty("IsMetadataCached", BindingFlags.NonPublic | BindingFlags.Instance);

        public static Activity GetParent(this Activity activity)
        {
            // Reads the internal Parent property by reflection; anything that is not an Activity
            // comes back as null.
            return ActivityParentProperty.GetValue(activity, null) as Activity;
        }

        /// <summary>
        /// Gives source text for an ITextExpression, the formatted value of a Literal&lt;T&gt;, the
        /// variable name for VariableValue&lt;T&gt; or VariableReference&lt;T&gt;, and null for
        /// anything else.
        /// </summary>
        public static string GetExpressionString(this Activity expression)
        {
            string result = null;

            if (expression != null)
            {
                var expressionType = expression.GetType();

                // The first generic argument picks the type converter and decides whether the
                // literal is quoted.
                var valueType = expressionType.IsGenericType ? expressionType.GetGenericArguments()[0] : typeof(object);

                var literal = expressionType.IsGenericType ? Equals(typeof(Literal<>), expressionType.GetGenericTypeDefinition()) : false;

                // Text expressions are checked first, so a generic type that also implements
                // ITextExpression is reported by its ExpressionText.
                if (expression is ITextExpression)
                {
                    result = (expression as ITextExpression).ExpressionText;
                }
                else if (literal)
                {
                    // Resolve the string value from the literal
                    var converter = XamlUtilities.GetConverter(valueType);
                    if (converter != null && converter.CanConvertTo(typeof(string)))
                    {
                        var value = expressionType.GetProperty("Value").GetValue(expression, null);

                        string literalValue = null;
                        if (value != null)
                        {
                            try
                            {
                                literalValue = converter.ConvertToString(value);
                            }
                            catch (ArgumentException)
                            {
                                // A converter that rejects the value with ArgumentException falls
                                // back to the value's own ToString.
                                literalValue = value.ToString();
                            }
                        }
                        // Only string literals are quoted: Literal<string> "abc" gives "\"abc\"",
                        // Literal<int> 5 gives "5", and a null string value gives two quote marks
                        // with nothing between them.
                        result = valueType == typeof(string) ? "\"" + literalValue + "\"" : literalValue;
                    }
                }
                else if (expressionType.IsGenericType)
                {
                    if (expressionType.GetGenericTypeDefinition() == typeof(VariableValue<>) ||
                        expressionType.GetGenericTypeDefinition() == typeof(VariableReference<>))
                    {
                        // Resolve the variable name
                        var variable = expression.GetType().GetProperty("Variable").GetValue(expression, null) as Variable;
                        // A VariableValue or VariableReference with no Variable set leaves the
                        // result null.
                        if (variable != null)
                            result = variable.Name;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Checks if the passed in expression is a Literal and if so whether it is of non-string type.
        /// </summary>
        public static bool IsNonStringLiteral(this Activity expression)
        {
            bool result = false;

            if (expression != null)
            {
                var expressionType = expression.GetType();
                // Literal<int> gives true, Literal<string> gives false, and any non-literal gives
                // false.
                result = expressionType.IsGenericType
                    && Equals(typeof(Literal<>), expressionType.GetGenericTypeDefinition()) && expressionType != typeof(Literal<String>);
            }
            return result;
        }

        public static IEnumerable<Activity> GetFlatList(this Activity root)
        {
            // Metadata must be cached before GetActivities can list children, so this step has to
            // come before the walk.
            CacheMetadata(root);
            return GetFlatListInternal(root);
        }

        public static IEnumerable<Activity> GetDirectChildren(this Activity activity, bool includeNonActivityScopes = false)
        {
            if (activity is null)
                return Enumerable.Empty<Activity>();

            // A null activity gives an empty sequence instead of passing null on.
            return ActivityReflectedInformation.GetChildren(activity, includeNonActivityScopes);
        }

        public static void CacheMetadata(this Activity root)
        {
            // Every exception from metadata caching is ignored, so GetFlatList still goes ahead
            // and yields at least the root.
            try {
                System.Activities.WorkflowInspectionServices.CacheMetadata(root);
            } catch { }
            }

        /// <summary>
        /// Pre-order and lazy: the root comes first, then each child's whole subtree in the order
        /// GetActivities returns them.
        /// </summary>
        private static IEnumerable<Activity> GetFlatListInternal(Activity root)
        {
            if (root is null)
                yield break;

            yield return root;

            foreach (var subRoot in System.Activities.WorkflowInspectionServices.GetActivities(root))
                foreach (var item in GetFlatListInternal(subRoot))
                    yield return item;
        }
    }
}
