extern alias P053;

using System;
using P053::UiPath.Excel;
using Xunit;

namespace Enterprise.Tests.P224
{
    // The process scopes that Excel Process Scope activities push: the last pushed is the active one,
    // and closing a scope runs the cleanups registered with it.
    public class ProcessScopeTests
    {
        private sealed class Cleanup : IDisposable
        {
            public int Runs { get; private set; }
            public void Dispose() => Runs++;
        }

        [Fact]
        public void The_last_pushed_scope_is_active_until_its_handle_is_disposed()
        {
            var controller = new ExcelProcessScopeController();
            var outer = new ExcelProcessScope(() => null, ProcessScopeKind.Global);
            var inner = new ExcelProcessScope(() => null, ProcessScopeKind.ProcessScopeActivity);
            var cleanup = new Cleanup();
            inner.RegisterCleanup(cleanup);

            using (controller.PushScope(outer))
            {
                var innerHandle = controller.PushScope(inner);
                Assert.Same(inner, controller.GetActiveProcessScope());

                innerHandle.Dispose();
                Assert.Same(outer, controller.GetActiveProcessScope());
                Assert.Equal(1, cleanup.Runs);
            }

            Assert.Null(controller.GetActiveProcessScope());
        }
    }
}
