using System;
using System.Activities;
using UiPath.Executor;
using Xunit;

namespace Enterprise.Tests.P377
{
    public class DisabledJustInTimeCompilerTests
    {
        [Fact]
        public void RunTimeCompileRequestIsRefusedNamingTheExpression()
        {
            JustInTimeCompiler compiler = new DisabledJustInTimeCompiler();

            var error = Assert.Throws<InvalidOperationException>(() => compiler.CompileExpression(new ExpressionToCompile("counter + 1")));
            Assert.Contains("counter + 1", error.Message);
        }
    }
}
