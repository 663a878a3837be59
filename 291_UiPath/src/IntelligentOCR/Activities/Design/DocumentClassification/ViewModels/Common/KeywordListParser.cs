using System.Collections.Generic;
using System.Text;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentClassification.ViewModels.Common
{
    /// <summary>
    /// Reads back the text that KeywordListFormatter writes: comma-separated keywords, each in
    /// double quotes with doubled quotes inside, or bare (then trimmed). Empty items are dropped.
    /// </summary>
    internal static class KeywordListParser
    {
        public static List<string> Parse(string text)
        {
            var keywords = new List<string>();
            if (string.IsNullOrWhiteSpace(text))
            {
                return keywords;
            }

            var current = new StringBuilder();
            bool inQuotes = false, quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (inQuotes)
                {
                    if (c != '"')
                    {
                        current.Append(c);
                    }
                    else if (i + 1 < text.Length && text[i + 1] == '"')
                    {
                        current.Append('"');
                        i++;
                    }
                    else
                    {
                        inQuotes = false;
                    }
                }
                else if (c == '"')
                {
                    // Blanks before the opening quote are not part of the keyword.
                    if (!quoted && current.ToString().Trim().Length == 0)
                    {
                        current.Clear();
                    }
                    inQuotes = quoted = true;
                }
                else if (c == ',')
                {
                    Add(keywords, current, quoted);
                    quoted = false;
                }
                else if (!(quoted && char.IsWhiteSpace(c)))
                {
                    current.Append(c);
                }
            }

            Add(keywords, current, quoted);
            return keywords;
        }

        private static void Add(List<string> keywords, StringBuilder current, bool quoted)
        {
            var keyword = quoted ? current.ToString() : current.ToString().Trim();
            if (keyword.Length > 0)
            {
                keywords.Add(keyword);
            }
            current.Clear();
        }
    }
}
