/*
 * Brings a solution's artefact resources in line with a supplied list of known projects.
 * HandleAsync loads the solution, groups artefact resources by project key and checks each project
 * against its type's template resources, matching on name (ignoring case) plus kind and type.
 * Resources found under another key are moved to the project's key, or deleted and regenerated.
 * Missing or mismatched ones are regenerated through ProjectCreateCommand. Groups whose key is not
 * a known project are removed, and the context is saved once at the end.
 */
using Microsoft.Extensions.Logging;
using UiPath.ResourceBuilder.Config.Projects;
using UiPath.ResourceBuilder.Extensions;
using UiPath.ResourceBuilder.Handlers.Projects;
using UiPath.ResourceBuilder.Handlers.Resources;
using UiPath.ResourceBuilder.Models.Enums;
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.ResourceBuilder.Models.Request;
using UiPath.Solutions.Core.Abstractions;

namespace UiPath.ResourceBuilder.Handlers.Solutions;

public class ReconcileProjectsCommandHandler(
    IProjectConfigurationReader projectConfigurationReader,
    IServiceProvider serviceProvider,
    ILogger<ReconcileProjectsCommandHandler> logger) : ICommandHandler<ReconcileProjectsCommand>
{
    /// <summary>
    /// Compared ignoring case with a project's SubType, and webApp with its Type; a web app of this
    /// subtype gets an extra App resource update after creation.
    /// </summary>
    private const string workflowActionAppType = "workflow Action";
    private const string webAppProject = "webApp";

    public async Task HandleAsync(ReconcileProjectsCommand command, CancellationToken cancellationToken = default)
    {
        var solutionKey = command.Context.GetSolutionKey();
        // An empty project list returns before loading or saving, so existing artefact resources
        // stay untouched rather than all being removed as unknown.
        if (command.SolutionProjects.Projects.Count == 0)
        {
            logger.LogInformation("No projects to reconcile for solution {SolutionKey}", solutionKey);
            return;
        }

        logger.LogInformation("Reconcile projects for solution {SolutionKey}", solutionKey);
        var solution = await command.Context.LoadAsync(cancellationToken);
        // ToDictionary throws ArgumentException if two projects share a ProjectKey.
        var swKnownProjectsByKey = command.SolutionProjects.Projects.ToDictionary(x => x.ProjectKey);

        // Deferred query over solution.Resources that is re-evaluated on each use, so regrouping
        // after a project key is moved sees the new ProjectKey values.
        var artefactResources = solution.Resources.Where(x => x.IsArtefactResource);
        var artefactResourcesByProjectKey = artefactResources
            .GroupBy(x => x.ProjectKey!.Value)
            .ToDictionary(x => x.Key, x => x.ToList());

        // load ordered resource identifiers by project type
        var templateResourcesByProjectType = command.SolutionProjects.Projects
            .Select(x => KeyValuePair.Create(x.Type, projectConfigurationReader.GetTemplateResourcesByType(x.Type, false)))
            .Distinct()
            .ToDictionary(x => x.Key, x => x.Value.ToArray());

        foreach (var project in swKnownProjectsByKey)
        {
            // Always present, since the lookup was built from the same project list; a type
            // without template resources skips the project and keeps whatever it has.
            var templateResources = templateResourcesByProjectType[project.Value.Type];
            if (templateResources.Length == 0)
            {
                continue;
            }

            if (!artefactResourcesByProjectKey.TryGetValue(project.Key, out var artefactResourcesForProject))
            {
                // the solution does not have this project's resources under its project key
                var matchingArtefactResources = GetMatchingArtefactResources(project, templateResources, artefactResources);
                // Equal counts are taken as a full match. Example: two template identifiers and
                // two same-named resources under another key with matching kind and type are moved
                // to this key instead of regenerated.
                if (matchingArtefactResources.Length == templateResources.Length)
                {
                    logger.LogInformation("Project {ProjectKey} found artefact resources for a different project key for solution {SolutionKey}, updating artefacts project key", project.Key, solutionKey);
                    foreach (var resource in matchingArtefactResources)
                    {
                        resource.ProjectKey = project.Key;
                    }

                    // Rebuilt so the removal loop below sees the moved resources under this known
                    // key and no stale group under the old one.
                    artefactResourcesByProjectKey = artefactResources
                            .GroupBy(x => x.ProjectKey!.Value)
                            .ToDictionary(x => x.Key, x => x.ToList());
                }
                else if (matchingArtefactResources.Length != 0)
                {
                    logger.LogInformation("Project {ProjectKey} found artefact resources by name for a different project type and key for solution {SolutionKey}, recreate project artefacts", project.Key, solutionKey);
                    // Deletes resources by the first match's project key only, then generates this
                    // project from scratch.
                    await serviceProvider.SendCommandAsync(new ProjectResourcesDeleteCommand(command.Context, matchingArtefactResources[0].ProjectKey!.Value), cancellationToken);
                    await CreateProjectAsync(command.Context, project, command.SolutionName, cancellationToken);
                }
                else
                {
                    logger.LogInformation("Project {ProjectKey} not found in artefact resources for solution {SolutionKey}, generating new artefact resources", project.Key, solutionKey);
                    await CreateProjectAsync(command.Context, project, command.SolutionName, cancellationToken);
                }
            }
            else if (GetMatchingArtefactResources(project, templateResources, artefactResourcesForProject).Length != templateResources.Length)
            {
                // Reached when resources exist under this key but fewer of them match the
                // templates, for example when the project name no longer matches; the project is
                // regenerated.
                logger.LogInformation("Project {ProjectKey} found artefact resources for a different project type or name by project key for solution {SolutionKey}, updating artefacts", project.Key, solutionKey);
                await CreateProjectAsync(command.Context, project, command.SolutionName, cancellationToken);
            }
        }

        // Uses the grouping as rebuilt above; every resource in a group whose key is absent from
        // the project list is removed from the loaded solution.
        foreach (var artefactResourcesByProject in artefactResourcesByProjectKey)
        {
            if (!swKnownProjectsByKey.ContainsKey(artefactResourcesByProject.Key))
            {
                logger.LogInformation("Project {ProjectKey} not found in known projects for solution {SolutionKey}, removing artefact resources", artefactResourcesByProject.Key, solutionKey);
                foreach (var artefactResource in artefactResourcesByProject.Value)
                {
                    solution.RemoveResource(artefactResource);
                }
            }
        }

        // Persists the moved project keys and removals made on the loaded solution in one call.
        await command.Context.SaveChangesAsync(cancellationToken);
    }

    /// <summary>
    /// Sends ProjectCreateCommand first; for a webApp with the workflow action subtype, it then
    /// sends an UpdateResourceCommand setting the App resource's Type to that subtype.
    /// </summary>
    private async Task CreateProjectAsync(ISolutionContext context, KeyValuePair<Guid, ProjectDetails> project, string solutionName, CancellationToken cancellationToken)
    {
        await serviceProvider.SendCommandAsync(new ProjectCreateCommand(context, project.Key, project.Value.Name, project.Value.Type) { SolutionName = solutionName }, cancellationToken);
        if (string.Equals(project.Value.SubType, workflowActionAppType, System.StringComparison.OrdinalIgnoreCase) &&
            string.Equals(project.Value.Type, webAppProject, System.StringComparison.OrdinalIgnoreCase))
        {
            var createResourceCommand = new UpdateResourceCommand(context, project.Key, WellKnownKinds.App.ToString(), new() { Type = workflowActionAppType });
            await serviceProvider.SendCommandAsync(createResourceCommand, cancellationToken);
        }
    }

    /// <summary>
    /// A resource matches when its name equals the project name ignoring case and its Kind and Type
    /// form an identifier contained in templateResources. Example: project Invoices with templates
    /// [(App, X)] matches a resource named invoices of kind App and type X, but not one of type Y.
    /// </summary>
    internal static ResourceDefinition[] GetMatchingArtefactResources(
        KeyValuePair<Guid, ProjectDetails> project, ResourceIdentifier[] templateResources, IEnumerable<ResourceDefinition> artefactResourcesForProject)
    {
        // we need to be case insensitive when comparing the name, since the project file is case insensitive
        // however to keep all logic intertwined, we check both the name and the artefact condition from inside
        List<ResourceDefinition> mapped = [];
        mapped.AddRange(artefactResourcesForProject.Where(x =>
        {
            if (!string.Equals(x.Name, project.Value.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            if (!string.Equals(project.Value.SubType, workflowActionAppType, System.StringComparison.OrdinalIgnoreCase) ||
                !string.Equals(x.Kind, WellKnownKinds.App.ToString(), System.StringComparison.OrdinalIgnoreCase))
            {
                return templateResources.Contains(new ResourceIdentifier(x.Kind, x.Type));
            }

            return templateResources.Contains(new ResourceIdentifier(x.Kind, x.Type));
        }));

        return [.. mapped];
    }
}
