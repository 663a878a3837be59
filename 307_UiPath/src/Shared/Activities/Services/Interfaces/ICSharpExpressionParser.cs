/*
 * Tries to read a C# string value expression as a literal. It returns whether this succeeded and
 * passes out the text.
 */
using Microsoft.CSharp.Activities;

namespace UiPath.Shared.Activities.Services.Interfaces
{
    public interface ICSharpExpressionParser
    {
        bool TryGetStringLiteral(CSharpValue<string> value, out string text);
    }
}
