extern alias P084;

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using P084::UiPath.Semantic.Activities.Execution.Engine;
using P084::UiPath.Semantic.Activities.Execution.Engine.Contracts;
using P084::UiPath.Semantic.Activities.Execution.Engine.Executor;
using P084::UiPath.Semantic.Activities.Execution.Engine.Executor.Builders;
using P084::UiPath.Semantic.Activities.Execution.Engine.Executor.Models;
using UiPath.UIAutomationNext.Logger;
using ExecutionContext = P084::UiPath.Semantic.Activities.Execution.Engine.ExecutionContext;
using Xunit;

namespace Enterprise.Tests.P275
{
    /// <summary>
    /// The execution engine that fills a field: each state tries its strategies in turn until one succeeds and
    /// a transition leads on; the strategies that worked last time (the trace) are tried first.
    /// </summary>
    public class ExecutionStateMachineTests
    {
        private readonly List<string> _tried = new List<string>();

        [Fact]
        public async Task Execute_FallsBackToTheNextStrategyAndReportsThePathAndTheWorkingTrace()
        {
            var result = await Machine(typeWorks: true).ExecuteAsync("Find", new ExecutionContext(), new ExecutionOptions(), CancellationToken.None);

            Assert.True(result.IsSuccessful);
            Assert.Equal(new[] { "by-label", "by-position", "type" }, _tried);
            Assert.Equal(new[] { "by-label", "by-position", "type" }, result.Path);
            Assert.Equal(new[] { "by-position", "type" }, result.Trace);
        }

        [Fact]
        public async Task Execute_TriesLastRunsStrategiesFirstAndFailsWhenNoneLeadsOn()
        {
            var result = await Machine(typeWorks: false).ExecuteAsync("Find", new ExecutionContext(),
                new ExecutionOptions { Trace = new[] { "by-position", "type" } }, CancellationToken.None);

            Assert.False(result.IsSuccessful);
            Assert.Equal(new[] { "by-position", "type" }, _tried);
            Assert.Empty(result.Trace);
            await Assert.ThrowsAsync<InvalidOperationException>(() => Machine(true).ExecuteAsync("Nowhere", new ExecutionContext(), null, CancellationToken.None));
        }

        private IExecutionStateMachine Machine(bool typeWorks) =>
            new ExecutionStateMachineFactory(new TaggedLoggerFactory()).CreateExecutor(builder => builder
                .State("Find")
                .Execute(new ByLabel(_tried)).On(ctx => true).GoTo("Type").EndStrategy()
                .Execute(new ByPosition(_tried)).On(ctx => true).GoTo("Type").EndStrategy()
                .GoTo("Failed")
                .State("Type")
                .Execute(new TypeInto(_tried, typeWorks)).On(ctx => true).GoTo("Success").EndStrategy()
                .GoTo("Failed")
                .State("Failed").Exit(ExitExecutionResult.Failure)
                .State("Success").Exit(ExitExecutionResult.Success));

        private abstract class Strategy : IStrategy
        {
            private readonly List<string> _tried;
            private readonly bool _works;

            protected Strategy(List<string> tried, string id, bool works)
            {
                _tried = tried;
                _works = works;
                Id = id;
            }

            private string Id { get; }

            public Task<bool> ExecuteAsync(IExecutionContext context, CancellationToken token)
            {
                _tried.Add(Id);
                return Task.FromResult(_works);
            }
        }

        [ExecutionStrategy("by-label")]
        private sealed class ByLabel : Strategy
        {
            public ByLabel(List<string> tried) : base(tried, "by-label", false) { }
        }

        [ExecutionStrategy("by-position")]
        private sealed class ByPosition : Strategy
        {
            public ByPosition(List<string> tried) : base(tried, "by-position", true) { }
        }

        [ExecutionStrategy("type")]
        private sealed class TypeInto : Strategy
        {
            public TypeInto(List<string> tried, bool works) : base(tried, "type", works) { }
        }
    }
}
