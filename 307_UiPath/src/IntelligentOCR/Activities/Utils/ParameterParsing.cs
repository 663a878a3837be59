/*
 * Reads the constant text of a string InArgument without evaluating it. It handles plain literals
 * and VB or C# expressions that are a single quoted string. The flag is true when the expression
 * cannot be read as one constant. A missing expression gives an empty string with the flag false.
 */
using System;
using System.Activities;
using System.Activities.Expressions;
using Microsoft.CSharp.Activities;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.Activities;

namespace UiPath.IntelligentOCR.Activities.Utils
{
    internal static class ParameterParsing
    {
        public static (string, bool) GetStringArgumentValue(InArgument<string> argument)
        {
            if (argument?.Expression is null)
            {
                return (string.Empty, false);
            }
            string res;
            if (argument?.Expression is Literal<string> literalArgument)
            {
                res = literalArgument.Value;
                return (res, false);
            }

            // VB doubles quotes inside strings. For "a""b", the inner text is a""b; removing the
            // pairs leaves no stray quote, so the result is a"b. An expression like "a" & "b"
            // leaves stray quotes and is flagged.
            if (argument?.Expression is VisualBasicValue<string> vbString && vbString.ExpressionText.StartsWith("\"") && vbString.ExpressionText.EndsWith("\""))
            {
                res = vbString.ExpressionText;
                res = res.Substring(1, res.Length - 2);
                if (res.Replace("\"\"", string.Empty).Contains("\""))
                {
                    return (string.Empty, true);
                }
                res = res.Replace("\"\"", "\"");
                return (res, false);
            }
            if (argument?.Expression is CSharpValue<string> csString && csString.ExpressionText.StartsWith("\"") && csString.ExpressionText.EndsWith("\""))
            {
                res = csString.ExpressionText;
                res = res.Substring(1, res.Length - 2);
                // Escaped backslashes are removed first, so in \\" the quote counts as bare and
                // the expression is flagged. For "a\"b" the result is a"b. Other escapes such as
                // \n stay as literal text.
                if (res.Replace("\\\\", string.Empty).Replace("\\\"", string.Empty).Contains("\""))
                {
                    return (string.Empty, true);
                }
                res = res.Replace("\\\\", "\\");
                res = res.Replace("\\\"", "\"");
                return (res, false);
            }
            return (string.Empty, true);
        }
    }
}
