/*
 * Extracts the text of a C# expression when it is a single quoted string literal. A null, empty or
 * blank expression counts as success with null text. Anything not wrapped in quotes fails.
 */
using System;
using System.Text;

using Microsoft.CSharp.Activities;

using UiPath.Shared.Activities.Services.Interfaces;

namespace UiPath.Shared.Activities.Services {
    internal class DefaultCSharpExpressionParser : ICSharpExpressionParser {
        public bool TryGetStringLiteral( CSharpValue<string> expression, out string text ) {
            text = null;

            string expressionText = expression?.ExpressionText?.Trim();

            if (string.IsNullOrEmpty(expressionText))
                return true;

            // The trimmed text must both start and end with a double quote.
            if (expressionText[0] != '"' || expressionText[ expressionText.Length - 1 ] != '"' ) {
                return false;
            }

            bool skipNextChar = false;

            StringBuilder textBuilder = new StringBuilder();

            int i = 1;
            for (; i < expressionText.Length; i++)
            {
                char c = expressionText[i];

                // A backslash is dropped and the next character is kept as is, so `"a\"b"` yields
                // a"b and `"\n"` yields the letter n.
                if (c == '\\' && !skipNextChar)
                {
                    skipNextChar = true;
                }
                else if (c == '"' && !skipNextChar)
                {
                    break;
                }
                else
                {
                    skipNextChar = false;

                    textBuilder.Append(c);
                }
            }

            // An unescaped quote before the last character means more code follows the literal.
            // For `"a" + "b"`, the loop stops at index 2 of 9 characters, and since 2 < 8 the
            // method returns false. A lone `"` gives i = 1 against 0 and returns an empty string.
            if ( i < expressionText.Length - 1 ) {
                return false;
            } 

            text = textBuilder.ToString();

            return true;
        }
    }
}
