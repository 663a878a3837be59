/*
 * Turns an item name into a string-literal sub-expression for the project's expression language.
 * Create picks the builder, and each builder escapes the text before wrapping it in quotes. The C#
 * builder escapes quotes, line feeds and carriage returns with backslashes. The VB builder doubles
 * quotes, and when line breaks are present it emits a string.Format call that supplies vbLf and
 * vbCr in their place.
 */
using UiPath.Shared.Activities.Services;

namespace UiPath.Presentations.Activities.Design
{
    internal abstract class BaseExpressionBuilder
    {
        protected const string NewLine = "\n";
        protected const string CarriageReturn = "\r";
        /// <summary>
        /// After formatting, the escaped item text becomes the format string, and the two VB
        /// constants become its {0} and {1} arguments.
        /// </summary>
        protected const string EscapedExpressionTemplate = @"string.Format(""{0}"", {1}, {2})";

        internal static BaseExpressionBuilder Create(Language language)
        {
            // Any language other than CSharp gets the VB builder.
            if (language == Language.CSharp)
            {
                return new CSharpExpressionBuilder();
            }

            return new VbExpressionBuilder();
        }

        internal abstract string ItemNameToValidSubExpression(string itemName);

        protected static string SurroundWithQuotes(string srcStr)
        {
            return "\"" + srcStr + "\"";
        }

        protected abstract string EscapeChars(string srcString);
    }

    internal class CSharpExpressionBuilder : BaseExpressionBuilder
    {
        internal override string ItemNameToValidSubExpression(string itemName)
        {
            itemName = this.EscapeChars(itemName);
            return SurroundWithQuotes(itemName);
        }

        protected override string EscapeChars(string srcString)
        {
            // handle quote, handle \n, handle \r
            srcString = srcString.Replace("\"", "\\\"");
            // Example: the text Say "hi" followed by a line feed becomes Say \"hi\"\n, which is
            // then quoted as "Say \"hi\"\n".
            srcString = srcString.Replace(NewLine, "\\n");
            srcString = srcString.Replace(CarriageReturn, "\\r");

            return srcString;
        }
    }

    internal class VbExpressionBuilder : BaseExpressionBuilder
    {
        internal override string ItemNameToValidSubExpression(string itemName)
        {
            itemName = this.EscapeChars(itemName);

            // In VB(.NET) does not exist a '\n' or '\r' character replacement for "&". vbLF/ vbCR should be used instead.
            if (itemName?.Contains(NewLine) == true || itemName?.Contains(CarriageReturn) == true)
            {
                // replace the '\n' and '\r' with a placeholder, we will call String.Format on the result after the substitution
                var sb = itemName.Replace(NewLine, "{0}");
                // Example: a LF b becomes a{0}b, and the method returns string.Format("a{0}b",
                // vbLf, vbCr).
                sb = sb.Replace(CarriageReturn, "{1}");
                return string.Format(EscapedExpressionTemplate, sb, "vbLf", "vbCr");
            }

            return SurroundWithQuotes(itemName);
        }

        /// <summary>
        /// VB escapes a quote by doubling it, so a"b becomes a""b. Line breaks are left for
        /// ItemNameToValidSubExpression to handle.
        /// </summary>
        protected override string EscapeChars(string srcString)
        {
            // just handle quote
            srcString = srcString.Replace("\"", "\"\"");
            return srcString;
        }
    }
}
