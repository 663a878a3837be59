using UiPath.Project;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis.Interfaces;

/// <summary>
/// Create builds a new compiler on each call; no instance is cached.
/// </summary>
public interface IExpressionCompilerFactory
{
    /// <summary>
    /// Creates instance of IExpressionCompiler anew
    /// </summary>
    IExpressionCompiler Create(ExpressionLanguage language);
}
