/*
 * Answers a DeploymentEntitiesSearchRequest by loading the solution definition, passing its
 * resources through the resource service's visibility filter, and building a view of one folder.
 * With no folder key it returns the root view: resources attached to no folder, plus the root
 * folder as the only child when one exists. With a key it returns that folder's path, its direct
 * subfolders and the visible resources attached to it. Resources and folder info are returned
 * together in one DeploymentEntities.
 */
using Microsoft.Extensions.Logging;
using UiPath.Solutions.Core.Abstractions.Mediator;
using UiPath.ResourceBuilder.Mappings;
using UiPath.ResourceBuilder.Models.Helpers;
using UiPath.ResourceBuilder.Models.Response;
using UiPath.ResourceBuilder.Services;

namespace UiPath.ResourceBuilder.Handlers.Resources;

public class DeploymentEntitiesSearchRequestHandler : IRequestHandler<DeploymentEntitiesSearchRequest, DeploymentEntities>
{
    private readonly IResourceService _resourceService;
    private readonly ILogger<DeploymentEntitiesSearchRequestHandler> _logger;

    public DeploymentEntitiesSearchRequestHandler(IResourceService resourceService,
        ILogger<DeploymentEntitiesSearchRequestHandler> logger)
    {
        _resourceService = resourceService;
        _logger = logger;
    }

    public async Task<DeploymentEntities> HandleAsync(DeploymentEntitiesSearchRequest request, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Search deployment entities for solution {solution} and folder {folderKey}", request.Context, request.FolderKey);

        var solutionDefinition = await request.Context.LoadAsync(cancellationToken);
        // Visibility is filtered once, before either branch narrows by folder, so both branches
        // only ever see visible resources.
        var visibleResources = (await _resourceService.FilterVisibleAsync(solutionDefinition.Resources, cancellationToken)).ToList();

        var resources = new List<DeploymentResource>();
        FolderContext folderContext;

        if (request.FolderKey is null)
        {
            var rootFolder = solutionDefinition.GetRootFolder();
            if (rootFolder is null)
            {
                _logger.LogInformation("Root folder is null");
                // Without a root folder, the root context is returned with no children.
                folderContext = new FolderContext(string.Empty);
            }
            else
            {
                folderContext = new FolderContext(string.Empty)
                {
                    Children =
                    [
                        new FolderReference
                        {
                            Key = rootFolder.Key,
                            FullyQualifiedName = rootFolder.FullyQualifiedName
                        }
                    ]
                };
            }
            // Only resources whose Folders list is null or empty count as root-level. They are
            // mapped one at a time with Mapper.Map, not through the folder dictionary used in the
            // other branch.
            resources = visibleResources.Where(resource => resource.Folders == null || resource.Folders.Count == 0)
                .ToList()
                .ConvertAll(Mapper.Map);
        }
        else
        {
            var folder = solutionDefinition.GetFolder(request.FolderKey.Value);
            // A child is a folder whose parent FQN equals this folder's FQN, so grandchildren are
            // left out. For example, A/B is a child of A, but A/B/C is not.
            folderContext = new FolderContext(folder.FullyQualifiedName, folder.Key)
            {
                Path = folder.Path,
                Children = solutionDefinition.Folders
                    .Where(x => x.FullyQualifiedName.GetParentFqn() == folder.FullyQualifiedName)
                    .Select(x => new FolderReference
                    {
                        Key = x.Key, FullyQualifiedName = x.FullyQualifiedName
                    }).ToList()
            };
            // A resource matches when any of its folders has exactly this folder's fully qualified
            // name. The matches are mapped together with the solution's folder dictionary.
            resources = Mapper.MapToDeploymentResources(solutionDefinition.GetFolderDictionary(), visibleResources
                    .Where(resource => resource.Folders != null && resource.Folders.Any(x => x.FullyQualifiedName == folder.FullyQualifiedName)));
        }

        return new DeploymentEntities
        {
            Resources = resources,
            FolderInfo = folderContext
        };
    }
}
