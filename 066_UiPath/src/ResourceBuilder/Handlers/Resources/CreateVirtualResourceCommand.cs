using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.ResourceBuilder.Extensions;
using UiPath.ResourceBuilder.Mappings;
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.ResourceBuilder.Models.Helpers;
using UiPath.ResourceBuilder.Models.Response;
using UiPath.ResourceBuilder.Services.Metadata;
using UiPath.Solutions.Core.Abstractions;
using UiPath.Solutions.Core.Abstractions.Mediator;
using UiPath.Solutions.Core.Extensions;

namespace UiPath.ResourceBuilder.Handlers.Resources;

public record CreateVirtualResourceCommand(
    ISolutionContext Context,
    string Kind,
    string Type,
    string ApiVersion
    ) : ICommand<SolutionResource>;

/// <summary>
/// Creates a placeholder resource with metadata defaults, a unique sequenced name and, unless
/// tenant scoped, the root folder.
/// </summary>
public class CreateVirtualResourceCommandHandler(
    IServiceProvider serviceProvider,
    IMetadataReader metadataReader,
    ILogger<CreateVirtualResourceCommandHandler> logger
    ) : ICommandHandler<CreateVirtualResourceCommand, SolutionResource>
{
    public async Task<SolutionResource> HandleAsync(CreateVirtualResourceCommand command, CancellationToken cancellationToken = default)
    {
        logger.LogInformation("Add virtual resource {kind} {type} {apiVersion} to solution {solution}",
            command.Kind, command.Type, command.ApiVersion, command.Context);

        // load the solution definition
        var metadata = await metadataReader.GetVersionAsync(new ResourceIdentifier(command.Kind, command.Type, command.ApiVersion), cancellationToken);
        // Metadata is fetched before the solution is loaded, so an unknown identifier fails before
        // any solution work.
        var solution = await command.Context.LoadAsync(cancellationToken);

        // create an instance of resource
        var serviceName = metadata.ToServiceName();
        // Every spec property starts at its metadata default; a null spec yields an empty
        // dictionary.
        var spec = metadata.Spec.EmptyIfNull()
            .ToDictionary(x => x.Property, x => x.GetDefaultValue());

        var resource = new ResourceDefinition
        {
            Key = Guid.NewGuid().ToString(),
            Kind = command.Kind,
            Type = command.Type,
            ApiVersion = metadata.Version.Uri,
            Name = GetVirtualResourceDefinitionName(metadata, solution, command.Kind),
            Spec = spec
        };
        // Keeps the spec name in step with the generated name, overriding any default name value.
        resource.Spec["name"] = resource.Name;

        // add the resource to root folder, unless tenant scoped
        var rootFolder = solution.GetRootFolder();
        // Tenant scoped resources get no folder; a solution without a root folder leaves the
        // resource folderless too.
        if (rootFolder != null && metadata.Scope != ResourceScope.Tenant)
        {
            resource.Folders.Add(new ResourceFolderDependency(rootFolder.FullyQualifiedName));
        }

        // add resource to solution - triggers a save
        await serviceProvider.SendCommandAsync(new AddResourceDefinitionsCommand(command.Context, [resource]), cancellationToken);

        // map the resource to a response model - the virtual flag is set internally
        return Mapper.MapToSolutionResource(resource, solution);
    }

    /// <summary>
    /// Returns the first free name among the default name, then default name with _1, _2 and so on,
    /// compared case-insensitively within the same kind.
    /// </summary>
    public static string GetVirtualResourceDefinitionName(ResourceMetadataVersion version,
        SolutionDefinition solutionDefinition, string kind)
    {
        // get the name of the resource from the spec - should it not be there default to the kind
        var defaultName = version.Spec.EmptyIfNull().FirstOrDefault(x => String.Equals("name", x.Property, StringComparison.OrdinalIgnoreCase))?.GetDefaultValue()?.ToString()
                       ?? kind.ToUpperFirstChar();

        // get all the resource definitions of the specified kind
        var resourceDefinitions = solutionDefinition.Resources.Where(x =>
            String.Equals(x.Kind, kind, StringComparison.OrdinalIgnoreCase) &&
            x.Name.StartsWith(defaultName, StringComparison.OrdinalIgnoreCase)).ToList();

        // default names are sequenced - name, name_1, name_2 so on until there is an empty slot
        var nextSequence = 1;
        var suggestedName = defaultName;
        // Any existing resource whose name merely starts with the default sets this off, so with
        // only "Queue" present the result is "Queue_1". Even when "Queue" itself is absent but
        // "Queue_1" exists, the result is "Queue_2", never the bare "Queue".
        if (resourceDefinitions.Count > 0)
        {
            // Ends because the candidate list is finite, so some suffix is always free.
            while (true)
            {
                suggestedName = $"{defaultName}_{nextSequence}";
                if (resourceDefinitions.Exists(x => String.Equals(x.Name, suggestedName, StringComparison.OrdinalIgnoreCase)))
                    nextSequence++;
                else
                    break;
            }
        }

        return suggestedName;
    }
}
