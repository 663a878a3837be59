/*
 * Supplies Visual Basic syntax to the base builder: indexers use parentheses, and quotes inside
 * names are doubled. Names that contain line breaks are rebuilt through string.Format calls that
 * take vbLf and vbCr as arguments.
 */
using System;

namespace UiPath.Excel.Activities.Design.Services
{
    internal class ExcelVbExpressionBuilder : BaseExcelExpressionBuilder
    {
        /// <summary>
        /// The outer string.Format fills {0} with the escaped text and {1} and {2} with the two VB
        /// constant names.
        /// </summary>
        private const string EscapedExpressionTemplate = @"string.Format(""{0}"", {1}, {2})";

        public ExcelVbExpressionBuilder(string variableName = null) : base(variableName)
        { }

        protected override string WrapWithIndexerParentheses(string expression)
        {
            return $"({expression})";
        }

        protected override string ItemNameToValidSubExpression(string itemName)
        {
            itemName = EscapeChars(itemName);

            if (itemName?.Contains(NewLine) == true || itemName?.Contains(CarriageReturn) == true)
            {
                // Escape using string.Format since VB will concatenate strings using the AddOperator 
                var escapedSrcStr = itemName.Replace(NewLine, "{0}"); // vbLf
                escapedSrcStr = escapedSrcStr.Replace(CarriageReturn, "{1}"); // vbCr
                // For a name a<LF>b this returns string.Format("a{0}b", vbLf, vbCr), so the inner
                // {0} and {1} pick up the line-feed and carriage-return constants at run time.
                return string.Format(EscapedExpressionTemplate, escapedSrcStr, "vbLf", "vbCr");
            }
            else
            {
                return SurroundWithQuotes(itemName);
            }

        }

        private static string EscapeChars(string srcString)
        {
            // Doubling a quote is how VB places one inside a string literal, so a"b becomes a""b.
            srcString = srcString.Replace("\"", "\"\"");
            return srcString;
        }
    }
}
