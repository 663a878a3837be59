using System;

namespace UiPath.Activities.System.Text
{
    /// <summary>Replaces every occurrence of a value in a text, matching case or not.</summary>
    public class FindAndReplace
    {
        public static string ReplaceText(string text, string valueToFind, string replaceWith, bool matchCase)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(valueToFind))
                return text;
            return text.Replace(valueToFind, replaceWith ?? string.Empty, matchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
        }
    }
}
