/*
 * Renames a project inside a solution, optionally updates its description, then rewrites
 * dependencies so they follow the new name. All resources sharing the project key are treated as
 * the project. Before anything changes, the trimmed new name is checked against artefact resources
 * of other projects and against non-artefact resources of the same kinds. Only after these checks
 * pass are names, spec fields, process package names and dependency references updated, and the
 * solution is saved once.
 */
using Microsoft.Extensions.Logging;
using UiPath.ResourceBuilder.Exceptions;
using UiPath.ResourceBuilder.Handlers;
using UiPath.ResourceBuilder.Helpers;
using UiPath.ResourceBuilder.Localization;
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Handlers.Projects;

public class ProjectEditCommandHandler(
    ILogger<ProjectEditCommandHandler> logger) : ICommandHandler<ProjectEditCommand>
{
    private readonly PackageNameHelper _packageNameHelper = new PackageNameHelper(logger);
    public async Task HandleAsync(ProjectEditCommand command, CancellationToken cancellationToken = default)
    {
        logger.LogInformation("Edit project {projectKey} name and description to {projectDescription} in solution {solution}", command.ProjectKey, command.ProjectDetails.Description, command.Context);
        // Whitespace-only names are rejected with error code 2002 before the solution is loaded.
        if (string.IsNullOrWhiteSpace(command.ProjectDetails.Name))
        {
            logger.LogError("New project name is null or empty");
            throw new BadRequestException("2002", LocalizableMessage.CreateString(nameof(Resource.InvalidProjectName)));
        }
        var solution = await command.Context.LoadAsync(cancellationToken);
        var projectResources = solution.Resources
            .Where(x => x.ProjectKey == command.ProjectKey)
            .ToList();
        // An unknown project key is not an error: it is logged and the method returns without
        // saving.
        if (projectResources.Count == 0)
        {
            logger.LogWarning("Project with key {projectKey} not found in solution {solution}", command.ProjectKey, command.Context);
            return;
        }
        string newProjectName = command.ProjectDetails.Name.Trim();
        // The check uses the trimmed name and ignores case, so " billing " clashes with another
        // project's artefact named "Billing"; the project's own resources are excluded.
        if (solution.Resources.Any(r => r.IsArtefactResource && r.ProjectKey != command.ProjectKey && string.Equals(r.Name, newProjectName, StringComparison.OrdinalIgnoreCase)))
        {
            logger.LogError("Project name already exists");
            throw new BadRequestException("2004", LocalizableMessage.CreateString(nameof(Resource.ProjectNameAlreadyExists)));
        }
        // Kind equality here is ordinal and case-sensitive, unlike the name comparison.
        var existingProject = solution.Resources.FirstOrDefault(r => !r.IsArtefactResource && string.Equals(r.Name, newProjectName, StringComparison.OrdinalIgnoreCase) && projectResources.Any(pr => string.Equals(r.Kind, pr.Kind)));
        if (existingProject != null)
        {
            logger.LogError("Solution already contains resource of kind {kind} with same name", existingProject.Kind);
            throw new BadRequestException("2004", LocalizableMessage.CreateString(nameof(Resource.Solution_ResourceNameConflict), existingProject.Kind, existingProject.Name));
        }
        // The old name is read from the first project resource before any renaming and is used for
        // every kind's dependency mapping and package name change.
        string previousName = projectResources.First().Name;
        Dictionary<ResourceDependency, ResourceDependency> projectDependencyMap = new(new ResourceDependencyComparer());

        foreach (var projectResource in projectResources)
        {
            // Maps (old name, kind) to (new name, kind); TryAdd keeps the first entry when several
            // resources share a kind, and key matching depends on ResourceDependencyComparer.
            projectDependencyMap.TryAdd(new ResourceDependency { Name = previousName, Kind = projectResource.Kind }, new ResourceDependency { Name = newProjectName, Kind = projectResource.Kind });

            // The package name helper is called before Name is overwritten below.
            if(projectResource.Kind.Equals("process", StringComparison.OrdinalIgnoreCase))
            {
                _packageNameHelper.ChangePackageName(projectResource, command.ProjectDetails.SolutionName, newProjectName, command.ProjectDetails.SolutionName, previousName);
            }
            
            projectResource.Name = newProjectName;
            // Spec keys are updated only when already present, so no name or description entry is
            // added.
            if (projectResource.Spec.ContainsKey("name"))
            {
                projectResource.Spec["name"] = newProjectName;
            }
            // A null or empty description leaves the existing one unchanged.
            if (projectResource.Spec.ContainsKey("description") && !string.IsNullOrEmpty(command.ProjectDetails.Description))
            {
                projectResource.Spec["description"] = command.ProjectDetails.Description;
            }
        }
        // Dependencies are rewritten on this project's resources and on non-artefact resources;
        // artefact resources of other projects keep their references.
        foreach (ResourceDefinition solutionResource in solution.Resources)
        {
            if (solutionResource.IsArtefactResource && solutionResource.ProjectKey != command.ProjectKey)
            {
                continue;
            }
            foreach (var dependency in solutionResource.Dependencies)
            {
                if (projectDependencyMap.TryGetValue(dependency, out var newDependency))
                {
                    // The dependency object is renamed in place and keeps its Kind.
                    dependency.Name = newDependency.Name;
                }
            }
        }
        // Saved once at the end; every exception above is thrown before this call is reached.
        await command.Context.SaveChangesAsync(cancellationToken);
    }
}
