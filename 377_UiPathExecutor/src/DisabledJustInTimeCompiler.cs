/*
 * A JustInTimeCompiler that refuses all work: each CompileExpression call throws instead of
 * returning a lambda.
 */
using System;
using System.Activities;
using System.Linq.Expressions;

namespace UiPath.Executor;

internal sealed class DisabledJustInTimeCompiler : JustInTimeCompiler
{
    /// <summary>
    /// The request's string form goes into the exception message to show which expression was
    /// refused.
    /// </summary>
    public override LambdaExpression CompileExpression(ExpressionToCompile compilerRequest) => throw new InvalidOperationException($"JIT compilation is disabled for non-Legacy projects. {compilerRequest} should have been compiled by the Studio Compiler.");
}
