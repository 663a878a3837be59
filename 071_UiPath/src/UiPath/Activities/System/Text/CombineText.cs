using System.Collections.Generic;

namespace UiPath.Activities.System.Text
{
    /// <summary>Joins texts with a named separator or with a separator typed by the user.</summary>
    public class CombineText
    {
        public static string CombineTextWithSeparator(IEnumerable<string> texts, string separator, SeparatorOptions separatorKey)
        {
            if (texts == null)
                return string.Empty;
            var separatorText = SplitText.GetSeparator(separator, separatorKey);
            return string.Join(separatorText ?? string.Empty, texts);
        }
    }
}
