/*
 * Creates a project's artefact resources in a solution, or brings existing ones back in line with
 * the project type's template. The handler loads the solution and reads the template resource
 * identifiers for the type. It rejects a name already used by another project's artefact. Then it
 * either generates artefacts when the project has none, deletes and regenerates them when their
 * identifiers differ from the template set, or sends an edit command when only names differ. Both
 * local functions capture the loaded solution and the command, and all branches end in a single
 * save.
 */
using UiPath.Solutions.Core.Abstractions.Mediator;
using UiPath.ResourceBuilder.Handlers.Resources;
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.ResourceBuilder.Models.Request;
using UiPath.ResourceBuilder.Localization;
using UiPath.ResourceBuilder.Config.Projects;
using UiPath.ResourceBuilder.Exceptions;
using Microsoft.Extensions.Logging;
using UiPath.ResourceBuilder.Extensions;
using UiPath.ResourceBuilder.Helpers;

namespace UiPath.ResourceBuilder.Handlers.Projects;

/// <summary>
/// SolutionName is settable apart from the positional values. It feeds package naming and the
/// rename edit.
/// </summary>
internal record ProjectCreateCommand(ISolutionContext Context, Guid ProjectKey, string ProjectName, string ProjectType) : ICommand
{
    public string? SolutionName { get; set; }
}

internal class ProjectCreateCommandHandler(
        IServiceProvider serviceProvider,
        IProjectConfigurationReader projectConfigurationReader,
        ILogger<ProjectCreateCommandHandler> logger) : ICommandHandler<ProjectCreateCommand>
{
    private IServiceProvider _serviceProvider = serviceProvider;
    private IProjectConfigurationReader _projectConfigurationReader = projectConfigurationReader;
    private ILogger<ProjectCreateCommandHandler> _logger = logger;
    private readonly PackageNameHelper _packageNameHelper = new(logger);

    public async Task HandleAsync(ProjectCreateCommand command, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Creating project {projectName} ({projectKey}) of type {projectType} in solution {solution}",
            command.ProjectName, command.ProjectKey, command.ProjectType, command.Context);

        var solution = await command.Context.LoadAsync(cancellationToken);

        // get artefacts for project
        var artefactResourceIdentifiers = _projectConfigurationReader.GetTemplateResourcesByType(command.ProjectType, true)
            .ToHashSet();

        // get existing project resources
        var existingProjectResources = solution.Resources
            .Where(x => x.ProjectKey == command.ProjectKey)
            .ToList();

        // any resource with the same name and different project key,
        // or a resource with the same name and no project key,
        // both are artefact resources
        var resourceWithProjectNameExists = solution.Resources.Any(r =>
            r.IsArtefactResource && r.ProjectKey != command.ProjectKey && string.Equals(r.Name, command.ProjectName, StringComparison.OrdinalIgnoreCase));

        if (resourceWithProjectNameExists)
        {
            _logger.LogError("Project name {projectName} already exists in solution {solution}", command.ProjectName, command.Context);
            // Thrown before any resource is changed, so nothing needs saving.
            throw new BadRequestException("2004", LocalizableMessage.CreateString(nameof(Resource.ProjectNameAlreadyExists)));
        }

        if (existingProjectResources.Count == 0)
        {
            // generate project resources
            await GenerateArtefactResources(cancellationToken);
        }
        else
        {
            // get existing project
            var existingProjectResourceIdentifiers = existingProjectResources
                .Select(x => x.ToResourceIdentifier()).ToHashSet();

            // Set equality check. Template {A,B} against existing {A,C} has equal counts but B is
            // missing, so the project is regenerated. Duplicate identifiers among existing
            // resources collapse in the set and can make the counts differ.
            if (existingProjectResourceIdentifiers.Count != artefactResourceIdentifiers.Count ||
                artefactResourceIdentifiers.Any(x => !existingProjectResourceIdentifiers.Contains(x)))
            {
                // if there are existing project artefacts then remove them
                await RemoveExistingArtefacts();

                // generate project resources
                await GenerateArtefactResources(cancellationToken);
            }
            else if (existingProjectResources.Any(x => x.Name != command.ProjectName))
            {
                var projectDetails = new ProjectDetailsModel
                {
                    Name = command.ProjectName,
                    SolutionName = command.SolutionName,
                    Description = string.Empty
                };

                await _serviceProvider.SendCommandAsync(new ProjectEditCommand(command.Context, command.ProjectKey, projectDetails), cancellationToken);
            }
        }

        // save changes
        await command.Context.SaveChangesAsync(cancellationToken);

        // The parameter shadows the outer token, and the same token is passed in.
        async Task GenerateArtefactResources(CancellationToken cancellationToken)
        {
            _logger.LogInformation("Generate artefact resources for project {projectName} ({projectKey}", command.ProjectName, command.ProjectKey);

            var artefactResources = await _serviceProvider.SendCommandAsync<GenerateArtefactResourcesCommand, IEnumerable<ResourceDefinition>>(new GenerateArtefactResourcesCommand(
                command.Context, command.ProjectName, command.ProjectType, command.ProjectKey), cancellationToken);

            // A non-artefact resource conflicts only if its name matches the project name ignoring
            // case and its kind matches, case-sensitively, the kind of some generated artefact.
            var foundResource = solution.Resources.FirstOrDefault(r => !r.IsArtefactResource &&
                string.Equals(r.Name, command.ProjectName, StringComparison.OrdinalIgnoreCase) && artefactResources.Any(pr => string.Equals(r.Kind, pr.Kind)));

            if (foundResource != null)
            {
                _logger.LogError("Solution {solutionKey} already contains a {kind} resource with key {resource}", command.Context, foundResource.Kind, foundResource.Key);
                // Thrown before the loop, so none of the generated resources are added here.
                throw new BadRequestException("2004", LocalizableMessage.CreateString(nameof(Resource.Solution_ResourceNameConflict), foundResource.Kind, foundResource.Name));
            }

            foreach (var artefactResource in artefactResources)
            {
                // Process kind is matched ignoring case. SolutionName is passed as both the new
                // and the source solution name.
                if (artefactResource.Kind.Equals("process", StringComparison.OrdinalIgnoreCase))
                {
                    _packageNameHelper.ChangePackageName(artefactResource, command.SolutionName, command.ProjectName,
                        command.SolutionName);
                }

                solution.AddResource(artefactResource);
            }
        }

        async Task RemoveExistingArtefacts()
        {
            _logger.LogInformation("Remove existing project with key ({projectKey}", command.ProjectKey);

            // Deletes everything carrying this project key, then regeneration adds the template
            // set back.
            await _serviceProvider.SendCommandAsync(
                new ProjectResourcesDeleteCommand(command.Context, command.ProjectKey),
                cancellationToken);
        }
    }
}
