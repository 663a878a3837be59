/*
 * Turns an item name into VB expression text that evaluates to that name. Quotes are doubled
 * first; a name with line feeds or carriage returns is rewritten as a string.Format call whose {0}
 * and {1} placeholders take vbLf and vbCr, and any other name is just quoted.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.View;
using System.Linq;
namespace UiPath.Presentations.Activities.Design
{
    internal class PresentationExpressionBuilder
    {
        private const string NewLine = "\n";

        private const string CarriageReturn = "\r";

        private const string EscapedExpressionTemplate = "string.Format(\"{0}\", {1}, {2})";

        internal static string ItemNameToValidVbSubExpression(string itemName)
        {
            itemName = EscapeChars(itemName);            

            if (itemName?.Contains(NewLine) == true || itemName?.Contains(CarriageReturn) == true)
            {
                string format = itemName.Replace(NewLine, "{0}");
                format = format.Replace(CarriageReturn, "{1}");

                // Example: a"b, line feed, c gives string.Format("a""b{0}c", vbLf, vbCr).
                return String.Format(EscapedExpressionTemplate, format, "vbLf", "vbCr");
            }
            else
            {
                return SurroundWithQuotes(itemName);
            }
        }

        private static string SurroundWithQuotes(string srcStr)
        {
            return $"\"{srcStr}\"";
        }

        private static string EscapeChars(string srcString)
        {
            // VB writes a quote inside a string literal as two quotes.
            srcString = srcString.Replace("\"", "\"\"");

            return srcString;
        }
    }
}
