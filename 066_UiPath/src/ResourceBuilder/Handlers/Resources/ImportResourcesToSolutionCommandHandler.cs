/*
 * Imports selected exportable resources into the solution loaded from the command's context, then
 * saves that context once at the end. If the command carries a second solution context, the import
 * service receives both solutions, the selected keys and the reference overwrites of both
 * contexts, and does the adding. Otherwise each selected item is dispatched as its own
 * add-or-update command through the service provider, with at most ten running at once. On either
 * path, a failure is logged with the target solution key and rethrown, and the save is skipped.
 */
using Microsoft.Extensions.Logging;
using UiPath.Solutions.Core.Abstractions.Mediator;
using UiPath.ResourceBuilder.Extensions;
using UiPath.ResourceBuilder.Handlers.Overwrites.Models;
using UiPath.ResourceBuilder.Models;
using UiPath.ResourceBuilder.Models.Request;
using UiPath.ResourceBuilder.Services;
using UiPath.ResourceBuilder.Services.ImportResources;

namespace UiPath.ResourceBuilder.Handlers.Resources;

public class ImportResourcesToSolutionCommandHandler : ICommandHandler<ImportResourcesToSolutionCommand>
{
    /// <summary>
    /// Used only to dispatch the per-item add-or-update commands on the path without a source
    /// solution.
    /// </summary>
    private readonly IServiceProvider serviceProvider;
    private readonly IResourceOverwritesService resourceOverwritesService;
    private readonly IImportResourcesService importResourcesService;
    private readonly ILogger<ImportResourcesToSolutionCommandHandler> logger;

    public ImportResourcesToSolutionCommandHandler(
        IServiceProvider serviceProvider,
        IResourceOverwritesService resourceOverwritesService,
        IImportResourcesService importResourcesService,
        ILogger<ImportResourcesToSolutionCommandHandler> logger)
    {
        this.serviceProvider = serviceProvider;
        this.resourceOverwritesService = resourceOverwritesService;
        this.importResourcesService = importResourcesService;
        this.logger = logger;
    }

    /// <summary>
    /// Exceptions from either import path or from saving are logged and rethrown to the caller;
    /// changes are saved only when the import finishes without throwing.
    /// </summary>
    public async Task HandleAsync(ImportResourcesToSolutionCommand command, CancellationToken cancellationToken = default)
    {
        // The target solution is loaded before the try block, so its key is available to the error
        // log in the catch.
        var solution = await command.Context.LoadAsync(cancellationToken);

        this.logger.LogInformation("Importing resources to solution {SolutionKey}", solution.Key);

        try
        {
            // A non-null source context selects the solution-to-solution import; a null one
            // imports the listed items directly.
            if (command.ImportSolutionContext is not null)
            {
                await ImportResourcesFromSourceSolution(command, solution, cancellationToken);
            }
            else
            {
                await ImportResourcesToSolution(command, cancellationToken);
            }
            // A single save covers whichever path ran, so a throw on either path leaves all
            // changes unsaved.
            await command.Context.SaveChangesAsync(cancellationToken);
        }
        catch (Exception ex)
        {
            this.logger.LogError(ex, "Failed to import resources to solution {SolutionKey}: {ExceptionMessage}", solution.Key, ex.Message);
            // A bare throw rethrows the same exception to the caller without replacing its stack
            // trace.
            throw;
        }
    }

    private async Task ImportResourcesFromSourceSolution(
        ImportResourcesToSolutionCommand command,
        Models.FileDefinitions.SolutionDefinition solution,
        CancellationToken cancellationToken)
    {
        var importSolution = await command.ImportSolutionContext!.LoadAsync(cancellationToken);

        this.logger.LogInformation(
            "Importing resources from solution {ImportSolutionKey} to solution {SolutionKey}",
            importSolution.Key,
            solution.Key);

        // Builds the set of resource keys whose tenant overwrite in the target context has type
        // Reference. Entries with no overwrite fail the null-conditional test and are dropped.
        var tenantResources = await this.resourceOverwritesService.GetTenantResourceOverwritesAsync(command.Context, cancellationToken);
        var solutionOverwrites = tenantResources
            .Where(x => x.Overwrite?.Type == OverwriteType.Reference)
            .Select(x => x.Overwrite!.ResourceKey)
            .ToHashSet();

        // The source context's Reference overwrites are fetched as a dictionary, unlike the key
        // set built for the target.
        var overwrites = await this.resourceOverwritesService.GetTenantResourceOverwritesDictionaryAsync(
            command.ImportSolutionContext!,
            OverwriteType.Reference,
            cancellationToken);

        // Building a set removes duplicate item keys before they reach the import service.
        var exportableKeys = command.ResourcesToImport.ExportableItems.Select(x => x.Key).ToHashSet();

        // An empty resource-definition list is passed as the last collection argument.
        var importContext = await this.importResourcesService.GetImportContextAsync(
            solution,
            importSolution,
            exportableKeys,
            solutionOverwrites,
            overwrites,
            new List<Models.FileDefinitions.ResourceDefinition>(),
            cancellationToken);

        await this.importResourcesService.AddResourcesToSolution(
            command.Context,
            command.ImportSolutionContext!,
            solution,
            importSolution,
            importContext,
            cancellationToken);

        this.logger.LogInformation(
            "Finished importing resources from solution {ImportSolutionKey} to solution {SolutionKey}",
            importSolution.Key,
            solution.Key);
    }

    private async Task ImportResourcesToSolution(ImportResourcesToSolutionCommand command, CancellationToken cancellationToken)
    {
        this.logger.LogInformation("Importing resources to solution {Solution}", command.Context);

        // The initial and maximum counts are both 10, which caps how many items are in flight at
        // once.
        SemaphoreSlim semaphore = new(10, 10);
        try
        {
            // Task.WhenAll enumerates the Select, which starts a lambda for every item
            // immediately; each lambda then waits for a semaphore slot. For example, with 25
            // items, 10 run and 15 queue, and each release lets one more run.
            await Task.WhenAll(command.ResourcesToImport.ExportableItems.Select(async item =>
            {
                // The wait sits outside the inner try, so a cancellation while waiting throws
                // without releasing a slot that was never taken.
                await semaphore.WaitAsync(cancellationToken);
                try
                {
                    this.logger.LogInformation("Importing resource {ResourceKey} of kind {Kind} and type {Type}", item.Key, item.Kind, item.Type);

                    // A null FullyQualifiedName becomes an empty string for the folder; FolderKey
                    // and Path are copied as they are.
                    var resource = new ResourceReferenceModel
                    {
                        Key = item.Key,
                        Kind = item.Kind,
                        Type = item.Type,
                        Folder = new(item.FullyQualifiedName ?? string.Empty, item.FolderKey)
                        {
                            Path = item.Path,
                        },
                    };

                    var addCommand = new AddOrUpdateResourceToSolutionCommand(command.Context, resource, true);
                    await this.serviceProvider.SendCommandAsync<AddOrUpdateResourceToSolutionCommand, Models.Response.AddOrUpdateResourceToSolutionResponse>(addCommand, cancellationToken);

                    this.logger.LogInformation("Finished importing resource {ResourceKey} of kind {Kind} and type {Type}", item.Key, item.Kind, item.Type);
                }
                finally
                {
                    semaphore.Release();
                }
            }));

            this.logger.LogInformation("Finished importing resources to solution {Solution}", command.Context);
        }
        finally
        {
            // Disposal happens only after WhenAll has awaited every lambda, so no release can
            // reach a disposed semaphore.
            semaphore?.Dispose();
        }
    }
}
