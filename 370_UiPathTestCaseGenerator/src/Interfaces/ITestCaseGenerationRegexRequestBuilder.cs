/*
 * Declares turning a regex string into a Z3 regular-expression expression.
 */
using Microsoft.Z3;

namespace UiPath.TestCaseGenerator.Interfaces
{
    public interface ITestCaseGenerationRegexRequestBuilder
    {
        ReExpr BuildRegexExpr(string regex);
    }
}
