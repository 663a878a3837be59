/*
 * Routes table-execution calls for schema-matched elements to a framework-specific ITableStrategy
 * picked from the element's raw UI node. Each call becomes a no-op when no strategy applies. Every
 * public method repeats the same lookup, so the strategy is chosen afresh on each call rather than
 * cached. With no strategy, the table-level and cell-update calls complete without work, the row
 * calls report false, and the cell lookup hands back the element it was given.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.Semantic.Activities.Execution.Services.Contracts;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Frameworks.SAP.Execution;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Execution.Strategies.Table;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Execution.Services
{
    internal class TableExecutor : ITableExecutor
    {
        private readonly IServiceResolver _serviceResolver;

        public TableExecutor(IServiceResolver serviceResolver)
        {
            _serviceResolver = serviceResolver;
        }

        public Task BeginTableExecutionAsync(SchemaMatchingElement firstColumn, CancellationToken token)
        {
            if (!TryGetTableStrategy(firstColumn, out var strategy)) return Task.CompletedTask;

            return strategy.BeginTableExecutionAsync(firstColumn, token);
        }

        public Task<SchemaMatchingElement> GetTableCellElementAsync(ExecuteSchemaRequest request, SchemaMatchingElement element, int rowNumber, CancellationToken token)
        {
            if (!TryGetTableStrategy(element, out var strategy)) return Task.FromResult(element);

            return strategy.GetTableCellElementAsync(request, element, rowNumber, token);
        }

        public Task<bool> EndRowExecutionAsync(ExecuteSchemaRequest request, SchemaMatchingElement element, CancellationToken token)
        {
            if (!TryGetTableStrategy(element, out var strategy)) return Task.FromResult(false);

            return strategy.EndRowExecutionAsync(request, element, token);
        }

        public Task<bool> BeginRowExecutionAsync(SchemaMatchingElement element, CancellationToken token)
        {
            if (!TryGetTableStrategy(element, out var strategy)) return Task.FromResult(false);

            return strategy.BeginRowExecutionAsync(element, token);
        }

        public Task EndTableExecutionAsync(SchemaMatchingElement firstColumn, CancellationToken token)
        {
            if (!TryGetTableStrategy(firstColumn, out var strategy)) return Task.CompletedTask;

            return strategy.EndTableExecutionAsync(firstColumn, token);
        }

        public Task UpdateTableCellElementIfNeededAsync(IExecutionContext context, CancellationToken token)
        {
            // Unlike the other methods, this one takes its element from the context's Matching
            // property.
            if (!TryGetTableStrategy(context.Matching, out var strategy)) return Task.CompletedTask;

            return strategy.UpdateTableCellElementIfNeededAsync(context, token);
        }

        private bool TryGetTableStrategy(SchemaMatchingElement element, out ITableStrategy strategy)
        {
            // Assigned first so the out parameter is null on every false return.
            strategy = null;
            // Elements whose target is not a raw UI node never get a strategy.
            if (!element.TargetElement.TryGetRawUiNodeElement(out var rawElement)) return false;

            // One framework type goes through a factory that receives the element, so the strategy
            // may vary per element. The other resolves a single strategy type from the resolver.
            // Any other framework yields null.
            strategy = rawElement.FrameworkType switch
            {
                DOMFrameworkType.SAP => _serviceResolver.Get<SAPTableExecutionStrategyFactory>().GetStrategy(element),
                DOMFrameworkType.NetSuite => _serviceResolver.Get<NetSuiteTableStrategy>(),
                _ => null
            };

            // If the factory returns null, this also reports no strategy, and the callers fall
            // back to their no-op results.
            return strategy != null;
        }
    }
}
