/*
 * Extracts the name following "GlobalVariables." from an expression.
 */
using System.Text.RegularExpressions;

namespace UiPath.Shared.Text
{
    public static class GlobalVariablesExpressionParser
    {
        public static bool Parse(string expressionText, out string variableName)
        {
            if (!string.IsNullOrWhiteSpace(expressionText))
            {
                // The match is case-insensitive and captures up to the first ")" or the end of the
                // text. "F(GlobalVariables.Count)" gives "Count", while "globalvariables.A + B"
                // gives "A + B".
                var match = Regex.Match(expressionText, @"GlobalVariables\.([^\)]*)", RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    variableName = match.Groups[1].Value;
                    return true;
                }
            }

            variableName = null;
            return false;
        }
    }
}
