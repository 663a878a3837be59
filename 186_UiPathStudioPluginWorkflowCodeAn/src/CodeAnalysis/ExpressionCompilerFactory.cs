/*
 * Maps an expression language to a newly created compiler. Visual Basic and C# each get their own
 * compiler, and any other value throws NotImplementedException naming that value. The string
 * overload first converts a language name through ExpressionUtilities.FromLanguageName.
 */
using System;

using UiPath.Project;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.ExpressionCompiler;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.Interfaces;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.Utilities;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis.CodeAnalysis;
public static class ExpressionCompilerFactory
{
    public static IExpressionCompiler GetIExpressionCompiler(ExpressionLanguage language)
    {
        switch (language)
        {
            case ExpressionLanguage.VisualBasic:
                return new VisualBasicExpressionCompiler();
            case ExpressionLanguage.CSharp:
                return new CSharpExpressionCompiler();
            default:
                // The "G" format gives the member name, or the number for an undefined value.
                throw new NotImplementedException(language.ToString("G"));
        }
    }

    public static IExpressionCompiler GetIExpressionCompiler(string language)
    {
        return GetIExpressionCompiler(ExpressionUtilities.FromLanguageName(language));
    }
}
