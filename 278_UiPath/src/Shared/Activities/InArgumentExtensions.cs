using System.Activities;
using System.Activities.DesignViewModels;
using System.Activities.Expressions;

namespace UiPath.Shared.Activities
{
    /// <summary>The literal value that an argument holds, when it holds one.</summary>
    internal static class InArgumentExtensions
    {
        public static bool TryGetInArgumentValue<T>(this InArgument<T> argument, out T value)
        {
            if (argument?.Expression is Literal<T> literal)
            {
                value = literal.Value;
                return true;
            }
            value = default;
            return false;
        }

        /// <summary>The literal value; the type's default when the argument holds an expression or nothing.</summary>
        public static T GetArgumentLiteralValue<T>(this InArgument<T> argument) => argument.TryGetInArgumentValue(out var value) ? value : default;

        /// <summary>The literal text or object that a reference-type argument holds; null for an expression or nothing.</summary>
        public static T GetInArgumentValue<T>(this InArgument<T> argument) where T : class => argument.GetArgumentLiteralValue();

        /// <summary>The source text of the expression that the argument holds; null for a literal or nothing.</summary>
        public static string GetExpressionText<T>(this InArgument<T> argument) => (argument?.Expression as ITextExpression)?.ExpressionText;

        /// <summary>The literal value of a design argument, typed.</summary>
        public static bool TryGetLiteralValue<T>(this DesignInArgument<T> argument, out T value)
        {
            if (argument.TryGetLiteralValue(out object literal) && literal is T typed)
            {
                value = typed;
                return true;
            }
            value = default;
            return false;
        }
    }

    internal static class InArgumentValueExtensions
    {
        /// <summary>The literal value that a value-type argument holds; null for an expression or nothing.</summary>
        public static T? GetInArgumentValue<T>(this InArgument<T> argument) where T : struct => argument.TryGetInArgumentValue(out var value) ? value : null;
    }
}
