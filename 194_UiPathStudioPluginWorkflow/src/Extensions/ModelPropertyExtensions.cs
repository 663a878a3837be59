using System;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation.Expressions;
using System.Activities.Presentation.Model;
using System.ComponentModel;
using System.Linq;
using Microsoft.CSharp.Activities;
using Microsoft.VisualBasic.Activities;
using UiPath.Project;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.TextComposer.Tokenizer;

namespace UiPath.Studio.Plugin.Workflow.Extensions
{
    /// <summary>
    /// Reads and writes the properties of the designer's activities: the value type of an
    /// argument property, and its value set from expression text or as a literal.
    /// </summary>
    public static class ModelPropertyExtensions
    {
        private const string CSharpEditorName = "C#";

        /// <summary>
        /// True for a property that holds an argument with a value type (InArgument&lt;T&gt;,
        /// OutArgument&lt;T&gt;, ...); the value type is T.
        /// </summary>
        public static bool TryGetArgumentInnerType(this ModelProperty property, out Type innerType)
        {
            innerType = null;
            var type = property?.PropertyType;
            if (type == null || !typeof(Argument).IsAssignableFrom(type) || !type.IsGenericType)
            {
                return false;
            }

            innerType = type.GetGenericArguments()[0];
            return true;
        }

        /// <summary>
        /// The value type of an argument property (T of InArgument&lt;T&gt;); the property's own
        /// type for any other property.
        /// </summary>
        public static Type GetArgumentInnerType(this ModelProperty property)
        {
            return property.TryGetArgumentInnerType(out var innerType) ? innerType : property?.PropertyType;
        }

        /// <summary>
        /// The type that an expression in the property returns: the argument's value type, or the
        /// result type of an Activity&lt;T&gt; property.
        /// </summary>
        public static Type GetExpressionType(this ModelProperty property)
        {
            if (property.TryGetArgumentInnerType(out var innerType))
            {
                return innerType;
            }

            var type = property?.PropertyType;
            return type != null && type.IsGenericType && typeof(ActivityWithResult).IsAssignableFrom(type)
                ? type.GetGenericArguments()[0]
                : type;
        }

        /// <summary>
        /// The name that the property grid shows for the property.
        /// </summary>
        public static string GetDisplayName(this ModelProperty property)
        {
            if (property == null)
            {
                return null;
            }

            var displayName = property.Attributes.OfType<DisplayNameAttribute>().FirstOrDefault()?.DisplayName;
            return string.IsNullOrEmpty(displayName) ? property.Name : displayName;
        }

        /// <summary>
        /// The text of the expression that the property holds (directly or in its argument); null
        /// when it holds none.
        /// </summary>
        public static string GetExpressionString(this ModelProperty property)
        {
            var value = property?.Value?.GetCurrentValue();
            var expression = value is Argument argument ? argument.Expression : value as Activity;
            return expression?.GetExpressionString();
        }

        public static System.Collections.Generic.IEnumerable<T> GetPropertyAttributes<T>(this ModelProperty property) where T : Attribute
        {
            return property?.Attributes.OfType<T>() ?? Enumerable.Empty<T>();
        }

        /// <summary>
        /// The variables that the root sequence of the property's workflow declares.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<ModelItem> GetRootVariables(this ModelProperty property)
        {
            return (System.Collections.Generic.IEnumerable<ModelItem>)property?.Parent?.Root.GetVariableCollection() ?? Enumerable.Empty<ModelItem>();
        }

        public static string GetContentWithPlaceHolders(this ModelProperty property, TextComposerExpressionParser parser)
        {
            return TextComposerHelper.GetContentWithPlaceHolders(property, parser);
        }

        /// <summary>
        /// Sets the property to the expression in the workflow's expression language.
        /// </summary>
        public static void SetValueFromString(this ModelProperty property, string expression, ExpressionLanguage language)
        {
            property.SetValueFromString(expression, null, language);
        }

        /// <summary>
        /// Sets the property to an expression of the given text: an argument of the property's
        /// direction, or an expression activity, returning expressionType (by default the
        /// property's value type). Without a language the workflow's own is used. Null or empty
        /// text clears the property.
        /// </summary>
        public static void SetValueFromString(this ModelProperty property, string expression, Type expressionType = null, ExpressionLanguage? language = null)
        {
            if (property == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(expression))
            {
                property.ClearValue();
                return;
            }

            var valueType = expressionType ?? property.GetExpressionType() ?? typeof(object);
            var isCSharp = (language ?? GetWorkflowLanguage(property)) == ExpressionLanguage.CSharp;
            var propertyType = property.PropertyType;

            if (typeof(Argument).IsAssignableFrom(propertyType))
            {
                var direction = typeof(OutArgument).IsAssignableFrom(propertyType) ? ArgumentDirection.Out
                    : typeof(InOutArgument).IsAssignableFrom(propertyType) ? ArgumentDirection.InOut
                    : ArgumentDirection.In;
                var argument = Argument.Create(valueType, direction);
                argument.Expression = CreateExpression(expression, valueType, direction != ArgumentDirection.In, isCSharp);
                property.SetValue(argument);
                return;
            }

            var isLocation = propertyType.IsGenericType && propertyType.GetGenericTypeDefinition() == typeof(Activity<>)
                && propertyType.GetGenericArguments()[0].IsGenericType
                && propertyType.GetGenericArguments()[0].GetGenericTypeDefinition() == typeof(Location<>);
            property.SetValue(CreateExpression(expression, valueType, isLocation, isCSharp));
        }

        /// <summary>
        /// Sets the property to a literal of the value: an in-argument holding a Literal of the
        /// property's value type, or the value itself for a property that is no argument.
        /// </summary>
        public static void SetAsLiteral(this ModelProperty property, object value)
        {
            if (property == null)
            {
                return;
            }

            if (!property.TryGetArgumentInnerType(out var innerType))
            {
                property.SetValue(value);
                return;
            }

            if (value != null && !innerType.IsInstanceOfType(value))
            {
                value = TypeDescriptor.GetConverter(innerType).ConvertFrom(value);
            }

            var literal = (Activity)Activator.CreateInstance(typeof(Literal<>).MakeGenericType(innerType), value);
            var argument = Argument.Create(innerType, ArgumentDirection.In);
            argument.Expression = (ActivityWithResult)literal;
            property.SetValue(argument);
        }

        private static ExpressionLanguage GetWorkflowLanguage(ModelProperty property)
        {
            var root = property.Parent?.Root?.GetCurrentValue();
            return root != null && ExpressionActivityEditor.GetExpressionActivityEditor(root) == CSharpEditorName
                ? ExpressionLanguage.CSharp
                : ExpressionLanguage.VisualBasic;
        }

        private static ActivityWithResult CreateExpression(string expression, Type valueType, bool isLocation, bool isCSharp)
        {
            var definition = isCSharp
                ? (isLocation ? typeof(CSharpReference<>) : typeof(CSharpValue<>))
                : (isLocation ? typeof(VisualBasicReference<>) : typeof(VisualBasicValue<>));
            return (ActivityWithResult)Activator.CreateInstance(definition.MakeGenericType(valueType), expression);
        }
    }
}
