using System;
using System.CodeDom.Compiler;

namespace UiPath.Studio.Shared
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Writes the exception to the trace listeners as an error (UiPath.Shared.ExceptionMethods
        /// takes a label).
        /// </summary>
        public static void Trace(this Exception exception)
        {
            System.Diagnostics.Trace.TraceError(exception.ToString());
        }
    }

    public static class StringExtensions
    {
        public static string RemoveTrailingSlash(this string text) => text?.TrimEnd('/');

        /// <summary>Whether the text can name a type or namespace part in code.</summary>
        public static bool IsValidIdentifier(this string text) => CodeGenerator.IsValidLanguageIndependentIdentifier(text);
    }
}
