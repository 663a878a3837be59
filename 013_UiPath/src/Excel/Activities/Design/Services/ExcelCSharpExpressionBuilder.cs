/*
 * Supplies C# syntax to the base builder: indexers use square brackets, and literal names become
 * double-quoted strings with backslash escapes, such as Sheet["My \"Data\""].
 */
namespace UiPath.Excel.Activities.Design.Services
{
    internal class ExcelCSharpExpressionBuilder : BaseExcelExpressionBuilder
    {
        public ExcelCSharpExpressionBuilder(string variableName = null) : base(variableName)
        { }

        protected override string WrapWithIndexerParentheses(string expression)
        {
            return $"[{expression}]";
        }

        protected override string ItemNameToValidSubExpression(string itemName)
        {
            itemName = EscapeChars(itemName);
            return SurroundWithQuotes(itemName);
        }

        private static string EscapeChars(string srcString)
        {
            // Backslashes are doubled first so that the backslashes added later for quotes, \n and
            // \r are not doubled again. For example, a"b becomes a\"b, and a line break becomes
            // the two characters \n.
            srcString = srcString.Replace("\\", "\\\\");
            srcString = srcString.Replace("\"", "\\\"");

            srcString = srcString.Replace(NewLine, @"\n");           
            srcString = srcString.Replace(CarriageReturn, @"\r");      

            return srcString;
        }
    }
}
