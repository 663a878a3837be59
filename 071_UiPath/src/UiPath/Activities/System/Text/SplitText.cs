using System;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Activities.System.Text
{
    /// <summary>Splits a text at a named separator or at a separator typed by the user.</summary>
    public class SplitText
    {
        /// <summary>The text of each named separator.</summary>
        public static readonly Dictionary<SeparatorOptions, string> SeparatorOptionsDictionary = new Dictionary<SeparatorOptions, string>
        {
            [SeparatorOptions.NewLine] = "\n",
            [SeparatorOptions.Space] = " ",
            [SeparatorOptions.Tab] = "\t",
            [SeparatorOptions.Comma] = ",",
            [SeparatorOptions.Colon] = ":",
            [SeparatorOptions.SemiColon] = ";",
            [SeparatorOptions.EqualsSign] = "=",
        };

        /// <summary>The line breaks that the NewLine separator stands for, the longest first.</summary>
        public static readonly string[] NewLineSeparatorArray = { "\r\n", "\n", "\r" };

        /// <summary>
        /// The separator's text: a typed separator that names an option (as the option list writes
        /// it) stands for that option's text, any other typed text for itself; with none typed
        /// (an expression), the key's text.
        /// </summary>
        internal static string GetSeparator(string separator, SeparatorOptions separatorKey)
        {
            if (separator == null)
                return SeparatorOptionsDictionary.TryGetValue(separatorKey, out var keyText) ? keyText : null;
            return !int.TryParse(separator, out _) && Enum.TryParse(separator, out SeparatorOptions named) && SeparatorOptionsDictionary.TryGetValue(named, out var namedText)
                ? namedText
                : separator;
        }

        public static List<string> SplitTextBySeparator(string input, string separator, SeparatorOptions separatorKey)
        {
            if (input == null)
                return new List<string>();
            var separatorText = GetSeparator(separator, separatorKey);
            if (string.IsNullOrEmpty(separatorText))
                return new List<string> { input };
            var separators = NewLineSeparatorArray.Contains(separatorText) ? NewLineSeparatorArray : new[] { separatorText };
            return input.Split(separators, StringSplitOptions.None).ToList();
        }
    }
}
