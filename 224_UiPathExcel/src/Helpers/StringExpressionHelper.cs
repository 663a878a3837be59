/*
 * Removes one pair of enclosing single quotes, so "'My Sheet'" becomes "My Sheet"; null input,
 * strings shorter than two characters and strings not quoted at both ends are returned unchanged.
 */
using System;

namespace UiPath.Excel.Helpers
{
    public static class StringExpressionHelper
    {
        public static string RemoveSingleQuotes(this string expression)
        {
            if (expression != null && expression.Length >= 2 && expression.StartsWith("'") && expression.EndsWith("'"))
                return expression.Substring(1, expression.Length - 2);
            return expression;
        }
    }
}
