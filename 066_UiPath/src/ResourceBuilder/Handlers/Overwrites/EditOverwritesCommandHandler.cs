/*
 * Applies a batch of resource overwrite edits to the debug overwrites stored for a solution,
 * scoped to the current tenant and to the resources the caller can see. HandleAsync first gathers
 * the tenant key, user key and visible resource keys through GetAccessData. It then reads the
 * stored overwrites, finds or creates the tenant's entry, merges each incoming edit by solution
 * resource key, and writes the whole overwrites object back. Keys outside the visible set are
 * ignored in the command and dropped from the tenant's saved list.
 */
using Microsoft.Extensions.Logging;
using UiPath.ResourceBuilder.Handlers.Overwrites.Models;
using UiPath.ResourceBuilder.Mappings;
using UiPath.ResourceBuilder.Services;
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Handlers.Overwrites;

public class EditOverwritesCommandHandler : ICommandHandler<EditOverwritesCommand>
{
    private readonly IResourceOverwritesService _resourceOverwritesService;
    private readonly IResourceBuilderAccessProvider _resourceBuilderAccessProvider;
    private readonly IResourceService _resourceService;
    private readonly ILogger<EditOverwritesCommandHandler> _logger;

    public EditOverwritesCommandHandler(
        IResourceOverwritesService resourceOverwritesService, 
        IResourceBuilderAccessProvider resourceBuilderAccessProvider, 
        IResourceService resourceService, 
        ILogger<EditOverwritesCommandHandler> logger)
    {
        _resourceOverwritesService = resourceOverwritesService;
        _resourceBuilderAccessProvider = resourceBuilderAccessProvider;
        _resourceService = resourceService;
        _logger = logger;
    }

    public async Task HandleAsync(EditOverwritesCommand command, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Edit resource overwrites for solution {Solution}", command.Context);
        (Guid? tenantKey, Guid? userKey, IEnumerable<string> visibleSolutionResourceKeys) = 
            await GetAccessData(command, cancellationToken);
        var overwrites =  await _resourceOverwritesService.ReadDebugOverwritesAsync(command.Context, cancellationToken);
        var existingTenantOverwrites = overwrites.Tenants.FirstOrDefault(t => t.TenantKey == tenantKey);
        var tenantOverwrites = existingTenantOverwrites;
        if (tenantOverwrites is null)
        {
            tenantOverwrites = new TenantResourceOverwrites { TenantKey = tenantKey.GetValueOrDefault() };
        }
        
        _logger.LogInformation("EditOverwritesCommand - Read {overwrites} overwrites for user {user} for solution {solution} and tenant {tenant}",  tenantOverwrites.Resources.Count, userKey, command.Context, tenantKey);
        // Indexes the tenant's stored overwrites by key, keeping only visible ones, so each edit
        // below either updates an entry or adds one; ToDictionary throws if two stored entries
        // share a key.
        var tenantSolutionResourceOverwrites = tenantOverwrites.Resources
            ?.Where(x => visibleSolutionResourceKeys.Contains(x.SolutionResourceKey))
            .ToDictionary(x => x.SolutionResourceKey, x => x) ?? new Dictionary<string, ResourceOverwrite>();
        
        
        // Edits whose keys are not in the visible set are skipped without notice. If the command
        // holds the same key twice, the first edit is added and the second is mapped onto that
        // added entry.
        foreach (var resourceOverwrites in command.ResourceOverwrites.Where(x => visibleSolutionResourceKeys.Contains(x.SolutionResourceKey)))
        {
            _logger.LogInformation("Editing resource overwrites for solution resource {resourceKey} from solution {Solution}", resourceOverwrites.SolutionResourceKey, command.Context);
            if (tenantSolutionResourceOverwrites.TryGetValue(resourceOverwrites.SolutionResourceKey, out var resourceOverwrite))
            {
                resourceOverwrites.Map(resourceOverwrite);
            }
            else
            {
                tenantSolutionResourceOverwrites.Add(resourceOverwrites.SolutionResourceKey, resourceOverwrites.Map());
            }
        }
        
        // Replaces the tenant's list with the merged values, so stored overwrites for hidden
        // resources are not kept.
        tenantOverwrites.Resources = tenantSolutionResourceOverwrites.Values.ToList();
        // An existing tenant entry is already in overwrites.Tenants and was updated by reference;
        // only a newly created one needs adding.
        if (existingTenantOverwrites is null)
        {
            overwrites.Tenants.Add(tenantOverwrites);
        }
          _logger.LogInformation("EditOverwritesCommand - save {overwrites} overwrites for user {user} for solution {solution} and tenant {tenant}",  tenantOverwrites.Resources.Count, userKey, command.Context, tenantKey);

        await _resourceOverwritesService.SaveOverwritesAsync(command.Context, overwrites, cancellationToken);
    }

    private async Task<(Guid? tenantKey, Guid? userKey, IEnumerable<string> visibleSolutionResourceKeys)> GetAccessData(EditOverwritesCommand command, CancellationToken cancellationToken)
    {
        var solution = await command.Context.LoadAsync(cancellationToken);
        // The case-insensitive set makes the Contains checks in HandleAsync match keys regardless
        // of case, since Enumerable.Contains uses the set's own comparer.
        var visibleSolutionResourceKeys = (await _resourceService.FilterVisibleAsync(solution.Resources, cancellationToken)).Select(x => x.Key).ToHashSet(StringComparer.OrdinalIgnoreCase);
        var tenantKey = await _resourceBuilderAccessProvider.GetTenantKeyAsync(cancellationToken);
        var userKey = await _resourceBuilderAccessProvider.GetUserKeyAsync(cancellationToken);
        
        return (tenantKey, userKey, visibleSolutionResourceKeys);
    }
}
