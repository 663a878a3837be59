using UiPath.Excel.Activities.Design.Business;
using UiPath.Shared.Activities.Services;

namespace UiPath.Excel.Activities.Design.Services
{
    /// <summary>
    /// Used to create a building Builder based on the language used
    /// </summary>
    public static class ExcelBuilderFactory
    {
        /// <summary>
        /// Create a Builder (by default is VB)
        /// </summary>
        public static IExcelExpressionBuilder Create(string variableName = null)
        {
            return new ExcelVbExpressionBuilder(variableName);
        }

        /// <summary>
        /// Create a Builder depending on the current language
        /// </summary>
        public static IExcelExpressionBuilder Create(Language expressionLanguage, string variableName = null)
        {
            // Any language other than C#, including unknown values, gets the VB builder.
            if (expressionLanguage == Language.CSharp)
            {
                return new ExcelCSharpExpressionBuilder(variableName);
            }

            return new ExcelVbExpressionBuilder(variableName);
        }
    }
}
