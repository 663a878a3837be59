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
        /// The separator text of a key: a named separator's own text, else the text typed by the
        /// user (also when the typed text is a separator's name).
        /// </summary>
        internal static string GetSeparator(string separator, SeparatorOptions separatorKey)
        {
            if (SeparatorOptionsDictionary.TryGetValue(separatorKey, out var text) && (separator == null || separator == separatorKey.ToString() || separator == text))
                return text;
            return separator;
        }

        public static List<string> SplitTextBySeparator(string input, string separator, SeparatorOptions separatorKey)
        {
            if (input == null)
                return new List<string>();
            if (separatorKey == SeparatorOptions.NewLine)
                return input.Split(NewLineSeparatorArray, StringSplitOptions.None).ToList();
            var separatorText = GetSeparator(separator, separatorKey);
            if (string.IsNullOrEmpty(separatorText))
                return new List<string> { input };
            return input.Split(new[] { separatorText }, StringSplitOptions.None).ToList();
        }
    }
}
