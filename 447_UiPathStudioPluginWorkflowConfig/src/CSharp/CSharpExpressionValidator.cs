using UiPath.Studio.Plugin.Workflow.Configuration;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.CSharp
{
    /// <summary>The numeric expressions of C# projects (the host registers it with the enhanced expression boxes).</summary>
    public class CSharpExpressionValidator : NumericExpressionValidator
    {
        public CSharpExpressionValidator(IExpressionCompiler compiler) : base(compiler)
        {
        }
    }
}
