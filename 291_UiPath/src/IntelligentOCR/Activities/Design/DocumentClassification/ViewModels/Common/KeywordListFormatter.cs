using System.Collections.Generic;
using System.Linq;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentClassification.ViewModels.Common
{
    /// <summary>
    /// Writes a keyword list as one text, the way a VB string array's items are written: each
    /// keyword in double quotes (a quote in it doubled), separated by commas.
    /// </summary>
    internal static class KeywordListFormatter
    {
        public static string FormatVBasic(IEnumerable<string> keywords)
        {
            return string.Join(", ", keywords.Select(keyword => "\"" + keyword.Replace("\"", "\"\"") + "\""));
        }
    }
}
