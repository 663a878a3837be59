using System.Activities;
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
    }
}
