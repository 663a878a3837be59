using System.Activities;
using System.Activities.Expressions;

namespace UiPath.Shared.Activities
{
    internal static class InArgumentExtensions
    {
        /// <summary>
        /// The literal value that the argument holds; false for an expression or no argument.
        /// </summary>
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
    }
}
