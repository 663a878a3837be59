using System;
using System.Activities;
using System.Activities.Expressions;

namespace UiPath.Word.Utilities
{
    /// <summary>
    /// The activities' checks of their arguments: the literal value known at design time, and the
    /// path and text values read at run time.
    /// </summary>
    internal static class ArgumentExtensions
    {
        /// <summary>
        /// The literal value of the argument; an expression or an unset argument gives the default.
        /// </summary>
        public static T GetInArgumentValue<T>(this InArgument<T> argument)
            => argument?.Expression is Literal<T> literal ? literal.Value : default;

        /// <summary>
        /// Reports <paramref name="message"/> when the path written into the argument holds characters
        /// that no path may hold; expressions are checked at run time.
        /// </summary>
        public static void AddPathValidationErrorIfNeeded(this InArgument<string> argument, Action<string> addValidationError, string message)
        {
            var path = argument.GetInArgumentValue();
            if (!string.IsNullOrEmpty(path) && !path.IsPathValid())
            {
                addValidationError(message);
            }
        }

        public static string GetNotNullOrEmptyOrThrow(this InArgument<string> argument, ActivityContext context, string message)
        {
            var value = argument.Get(context);
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentException(message);
            }
            return value;
        }

        public static string GetValidAbsolutePath(this InArgument<string> argument, ActivityContext context, string emptyPathMessage, string folderDoesNotExistMessage, string invalidPathMessage)
            => argument.Get(context).GetValidAbsolutePath(emptyPathMessage, folderDoesNotExistMessage, invalidPathMessage);
    }
}
