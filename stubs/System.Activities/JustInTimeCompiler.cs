// Stand-in for the .NET port's hook for compiling expressions while a workflow runs: a host may
// hand the runtime its own compiler. No runtime here asks it for anything.
using System.Linq.Expressions;

namespace System.Activities
{
    public abstract class JustInTimeCompiler
    {
        public abstract LambdaExpression CompileExpression(ExpressionToCompile compilerRequest);
    }

    /// <summary>An expression's source text that the runtime asks to have compiled.</summary>
    public record ExpressionToCompile(string Code);
}
