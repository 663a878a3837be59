using UiPath.Studio.Plugin.Workflow.Configuration;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.VBasic
{
    /// <summary>The numeric expressions of Visual Basic projects (the host registers it with the enhanced expression boxes).</summary>
    public class VisualBasicExpressionValidator : NumericExpressionValidator
    {
        public VisualBasicExpressionValidator(IExpressionCompiler compiler) : base(compiler)
        {
        }
    }
}
