/*
 * Handles SolutionDeleteCommand by asking the Automation Solutions client proxy to delete the
 * solution's projects for the given context. A failure is logged with the context and rethrown
 * with throw;, so callers still get the original exception and stack trace.
 */
using Microsoft.Extensions.Logging;
using UiPath.ResourceBuilder.Clients.AutomationSolutions;

namespace UiPath.ResourceBuilder.Handlers.Solutions;

public record SolutionDeleteCommand(ISolutionContext Context) : ICommand;

public class SolutionDeleteCommandHandler(
    IAutomationSolutionsClientProxy clientProxy,
    ILogger<SolutionDeleteCommandHandler> logger) : ICommandHandler<SolutionDeleteCommand>
{
    public async Task HandleAsync(SolutionDeleteCommand command, CancellationToken cancellationToken = default)
    {
        try
        {
            await clientProxy.SolutionProjectsDeleteAsync(command.Context, cancellationToken);
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Failed to delete solution {solution} from Automation Solutions", command.Context);
            throw;
        }
    }
}
