/*
 * Picks an expression tokenizer by language, returning a new instance on each call for VisualBasic
 * or CSharp and throwing NotImplementedException for any other value. The string overload converts
 * the name with ExpressionUtilities.FromLanguageName and then uses the enum overload.
 */
using System;
using UiPath.Project;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.Utilities;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis
{
    public sealed class ExpressionAnalyzerFactory
    {
        public IExpressionTokenizer GetIExpressionAnalyzer(ExpressionLanguage language)
        {
            switch (language)
            {
                case ExpressionLanguage.VisualBasic:
                    return new VisualBasicExpressionTokenizer();
                case ExpressionLanguage.CSharp:
                    return new CSharpExpressionTokenizer();
                default:
                    throw new NotImplementedException(language.ToString("G"));
            }
        }
        public IExpressionTokenizer GetIExpressionAnalyzer(string language)
        {
            return GetIExpressionAnalyzer(ExpressionUtilities.FromLanguageName(language));
        }
    }
}
