using System;
using System.Activities;
using System.Activities.Expressions;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security;
using UiPath.Shared;

namespace UiPath.Shared.Activities
{
    /// <summary>
    /// Reads the activities' arguments with their checks (each failure throws with the caller's
    /// message), writes their results, and checks and resolves the paths they hold.
    /// </summary>
    internal static class ActivityArgumentHelper
    {
        public static T GetNotNullOrThrow<T>(this InArgument<T> argument, ActivityContext context, string errorMessage)
            => (argument == null ? default : argument.Get(context)).ValidateNotNullOrThrow(errorMessage);

        public static string GetNotNullOrEmptyOrThrow(this InArgument<string> argument, ActivityContext context, string errorMessage)
            => (argument?.Get(context)).ValidateNotNullOrEmptyOrThrow(errorMessage);

        /// <summary>A value of one or more (a 1-based position); zero and below throw.</summary>
        public static int GetPositiveIntegerOrThrow(this InArgument<int> argument, ActivityContext context, string errorMessage)
            => (argument == null ? 0 : argument.Get(context)).ValidatePositiveIntegerOrThrow(errorMessage);

        /// <summary>The full path that the argument names, checked as <see cref="PathExtensions.GetValidAbsolutePath"/> checks it.</summary>
        public static string GetValidAbsolutePath(this InArgument<string> argument, ActivityContext context, string emptyPathMessage,
            string folderNotFoundMessage, string invalidCharactersMessage, string fileNotFoundMessage = null, bool checkFileExists = false, bool allowEmpty = false)
            => (argument?.Get(context)).GetValidAbsolutePath(emptyPathMessage, folderNotFoundMessage, invalidCharactersMessage, fileNotFoundMessage, checkFileExists, allowEmpty);

        /// <summary>
        /// At design time: a path written as a literal that holds characters no path may hold gets
        /// the validation error. Expressions are checked when they run.
        /// </summary>
        public static void AddPathValidationErrorIfNeeded(this InArgument<string> argument, Action<string> addValidationError, string errorMessage)
        {
            var path = argument.GetArgumentLiteralValue();
            if (!string.IsNullOrEmpty(path) && path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
                addValidationError(errorMessage);
        }

        /// <summary>A local path through <paramref name="getAbsolutePath"/>, a shared-site address through <paramref name="resolveSharepointUrl"/>.</summary>
        public static string GetValidPath(this string path, Func<string> getAbsolutePath, Func<string> resolveSharepointUrl)
            => path.IsPathLocalOfficeFile() ? getAbsolutePath() : resolveSharepointUrl();

        /// <summary>Whether the path is an absolute http or https address (a workbook on a web site).</summary>
        public static bool IsValidHttpLink(string path)
            => Uri.TryCreate(path, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);

        /// <summary>The literal value that the argument holds, when it holds one.</summary>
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

        /// <summary>The source text of the expression that the argument holds; null for a literal or nothing.</summary>
        public static string GetExpressionText<T>(this InArgument<T> argument) => (argument?.Expression as ITextExpression)?.ExpressionText;

        /// <summary>The literal value that the argument holds; the type's default for an expression or nothing.</summary>
        public static T GetArgumentLiteralValue<T>(this InArgument<T> argument)
            => argument?.Expression is Literal<T> literal ? literal.Value : default;

        public static T GetInArgumentValue<T>(this InArgument<T> argument) where T : class
            => argument.GetArgumentLiteralValue();

        /// <summary>An output that the workflow leaves unbound is skipped.</summary>
        public static void SetArgumentResult<T>(this OutArgument<T> argument, ActivityContext context, T value)
            => argument?.Set(context, value);

        public static void SetArgumentResult(this OutArgument argument, ActivityContext context, object value)
            => argument?.Set(context, value);

        /// <summary>The value when <paramref name="predicate"/> accepts it; otherwise throws with the caller's message.</summary>
        public static T TryGetValueWithPredicate<T>(this InArgument<T> argument, ActivityContext context, Func<T, bool> predicate, string errorMessage)
        {
            var value = argument == null ? default : argument.Get(context);
            if (!predicate(value))
                throw new ArgumentException(errorMessage);
            return value;
        }

        /// <summary>At design time: the argument holds no expression.</summary>
        public static bool IsEmpty(this InArgument<string> argument) => argument?.Expression == null;

        /// <summary>The plain text of a secure string argument; null when it holds none, unless <paramref name="throwIfNull"/> is set.</summary>
        public static string GetString(this InArgument<SecureString> argument, ActivityContext context, bool throwIfNull)
        {
            var value = argument?.Get(context);
            if (value == null)
                return throwIfNull ? throw new ArgumentNullException(nameof(argument)) : null;
            return new NetworkCredential(string.Empty, value).Password;
        }

        /// <summary>
        /// Binds each of the arguments (empty entries skipped) under <paramref name="namePrefix"/>
        /// (else "Argument") followed by its position.
        /// </summary>
        public static void AddMultipleNonGenericArgumentsToMetadata(IEnumerable<Argument> arguments, CodeActivityMetadata metadata, string namePrefix)
        {
            var index = 0;
            foreach (var argument in arguments)
            {
                index++;
                if (argument == null)
                    continue;
                var runtimeArgument = new RuntimeArgument((namePrefix ?? "Argument") + index, argument.ArgumentType, argument.Direction);
                metadata.Bind(argument, runtimeArgument);
                metadata.AddArgument(runtimeArgument);
            }
        }

        public static void AddNonGenericArgumentToMetadata(this Argument argument, string name, CodeActivityMetadata metadata, ArgumentDirection direction)
        {
            var runtimeArgument = new RuntimeArgument(name, argument?.ArgumentType ?? typeof(object), direction);
            metadata.Bind(argument, runtimeArgument);
            metadata.AddArgument(runtimeArgument);
        }

        /// <summary>Binds an argument of no fixed type (which the metadata's reflection leaves out) under <paramref name="name"/>.</summary>
        public static void AddNonGenericArgumentToMetadata(this Argument argument, string name, NativeActivityMetadata metadata, ArgumentDirection direction)
        {
            var runtimeArgument = new RuntimeArgument(name, argument?.ArgumentType ?? typeof(object), direction);
            metadata.Bind(argument, runtimeArgument);
            metadata.AddArgument(runtimeArgument);
        }
    }
}
