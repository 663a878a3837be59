using System;
using System.CodeDom.Compiler;
using System.Linq;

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

        /// <summary>The text with each environment variable (%NAME%) replaced by its value.</summary>
        public static string ExpandEnvironmentVariables(this string text) => text == null ? null : System.Environment.ExpandEnvironmentVariables(text);

        /// <summary>The text without any white space (null stays null).</summary>
        public static string StripWhitespaces(this string text) => text == null ? null : new string(text.Where(c => !char.IsWhiteSpace(c)).ToArray());

        /// <summary>The date and time in the current culture's short date and time format.</summary>
        public static string ToLocalizedString(this System.DateTime dateTime) => dateTime.ToString("g", System.Globalization.CultureInfo.CurrentCulture);

        /// <summary>Whether the text can name a type or namespace part in code.</summary>
        public static bool IsValidIdentifier(this string text) => CodeGenerator.IsValidLanguageIndependentIdentifier(text);
    }
}
