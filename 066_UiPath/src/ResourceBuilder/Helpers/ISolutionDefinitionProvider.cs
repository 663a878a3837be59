/*
 * Defines how a solution's definition is read, written and deleted through an ISolutionContext.
 * The default WriteAsync overload loads the definition from the context and passes it to the
 * three-argument WriteAsync.
 */
using UiPath.ResourceBuilder.Models.FileDefinitions;

namespace UiPath.ResourceBuilder.Helpers
{
    public interface ISolutionDefinitionProvider
    {
        Task<SolutionDefinition> ReadAsync(ISolutionContext context, CancellationToken cancellationToken);

        Task WriteAsync(ISolutionContext context, SolutionDefinition solution, CancellationToken cancellationToken);

        Task DeleteFilesAsync(ISolutionContext context, FileDefinition[] filesToDelete, CancellationToken cancellationToken);

        async Task WriteAsync(ISolutionContext context, CancellationToken cancellationToken)
        {
            // A context that is not loaded has nothing to save, so the overload returns without
            // loading or touching storage.
            if (!context.IsLoaded)
            {
                return;
            }

            var solution = await context.LoadAsync(cancellationToken);
            await WriteAsync(context, solution, cancellationToken);
        }
    }
}
