/*
 * Builds the resource definitions a new project needs. HandleAsync loads the solution and calls
 * GetResourcesToCreateAsync, which resolves the template resource identifiers for the project type
 * against the metadata catalogue and picks one version for each. HandleAsync then creates one
 * ResourceDefinition per resolved entry, each with a fresh GUID key. Afterwards it links the
 * resources by writing key references into their Spec and adding Dependencies: process to package
 * for every type except connector, and app to appVersion and process for webapp.
 */
using UiPath.ResourceBuilder.Config.Projects;
using UiPath.ResourceBuilder.Extensions;
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.ResourceBuilder.Services.Metadata;
using UiPath.Solutions.Core.Abstractions;
using UiPath.Solutions.Core.Abstractions.Mediator;
using ILogger = Microsoft.Extensions.Logging.ILogger;


namespace UiPath.ResourceBuilder.Handlers.Resources;

internal class GenerateArtefactResourcesCommandHandler : ICommandHandler<GenerateArtefactResourcesCommand,
    IEnumerable<ResourceDefinition>>
{
    private readonly IProjectConfigurationReader _projectConfigurationReader;
    private readonly IMetadataReader _metadataReader;
    private readonly ILogger<GenerateArtefactResourcesCommandHandler> _logger;

    public GenerateArtefactResourcesCommandHandler(
        IProjectConfigurationReader projectConfigurationReader,
        IMetadataReader metadataReader,
        ILogger<GenerateArtefactResourcesCommandHandler> logger)
    {
        _projectConfigurationReader = projectConfigurationReader;
        _metadataReader = metadataReader;
        _logger = logger;
    }

    public async Task<IEnumerable<ResourceDefinition>> HandleAsync(GenerateArtefactResourcesCommand command,
        CancellationToken cancellationToken =
            default)
    {
        _logger.LogInformation("Generate artefact resources for solution {solution}", command.Context);
        var solution = await command.Context.LoadAsync(cancellationToken);
        // Keys are the resolved versioned identifiers. Two template entries that resolve to the
        // same identifier make Dictionary.Add throw.
        var id2meta = await GetResourcesToCreateAsync(command.ProjectType, cancellationToken);
        var ret = new List<ResourceDefinition>();

        foreach (var meta in id2meta)
        {
            // Every resource gets command.ProjectName as its Name and a new random Key, so keys
            // differ on every run. The binding steps below refer to resources through these keys.
            var artefactResource = new ResourceDefinition
            {
                Key = Guid.NewGuid().ToString(),
                Kind = meta.Value.Metadata.Kind,
                Type = meta.Value.Metadata.Type,
                ApiVersion = meta.Value.Version.Version.Uri,
                Name = command.ProjectName,
                ProjectKey = command.ProjectKey,
            };

            // Only folder-scoped resources get a folder; when the solution has no root folder, a
            // fixed placeholder name is used instead.
            if (meta.Value.Version.Scope is ResourceScope.Folder or ResourceScope.FolderAndTenant)
            {
                artefactResource.Folders =
                [
                    new ResourceFolderDependency(
                        solution.GetRootFolder()?.FullyQualifiedName ?? "Solution Folder")
                ];
            }

            // This runs before the binding steps, which read and overwrite entries in each
            // resource's Spec.
            artefactResource.BuildDefaultConfiguration(meta.Value.Version.Spec);
            ret.Add(artefactResource);
        }

        // Process doesn't have reference to its package, instead process has to reference the package
        if (!string.Equals(command.ProjectType, "connector", StringComparison.OrdinalIgnoreCase))
        {
            // First throws InvalidOperationException if the resolved template lacks a process or a
            // package resource, or if the process Spec has no package entry.
            BindPackageToProcess(ret);
        }

        // additional bindings for `webapp`, link app to appVersion and process
        // additional processing for `webapp`
        if (string.Equals(command.ProjectType, "webapp", StringComparison.OrdinalIgnoreCase))
        {
            // A webapp also passes the non-connector check above, so its process is bound to the
            // package as well as to the app.
            BindAppVersionAndProcessToApp(ret);
        }

        return ret;
    }

    private static void BindAppVersionAndProcessToApp(List<ResourceDefinition> artefactResources)
    {
        // Kinds are compared case-insensitively, and only the first resource of each kind is
        // bound. A missing app, appVersion or process makes First throw.
        var app = artefactResources.First(r => string.Equals(r.Kind, "app", StringComparison.OrdinalIgnoreCase));

        var appVersion = artefactResources.First(r =>
            string.Equals(r.Kind, "appVersion", StringComparison.OrdinalIgnoreCase));

        var process = artefactResources.First(r =>
            string.Equals(r.Kind, "process", StringComparison.OrdinalIgnoreCase));

        // Each reference replaces any existing Spec value with a dictionary holding only the
        // target key, for example {"key": "<process guid>"}.
        app.Spec["codeBehindProcess"] = new Dictionary<string, object>
        {
            { "key", process.Key }
        };
        app.Spec["appVersionRef"] = new Dictionary<string, object>
        {
            { "key", appVersion.Key }
        };

        // Dependencies name resources by Kind and Name. Every resource here shares the project
        // name, so Kind is what tells them apart.
        app.Dependencies.Add(new ResourceDependency { Kind = appVersion.Kind, Name = appVersion.Name });
        app.Dependencies.Add(new ResourceDependency { Kind = process.Kind, Name = process.Name });
    }

    private static void BindPackageToProcess(List<ResourceDefinition> artefactResources)
    {
        var process =
            artefactResources.First(r => string.Equals(r.Kind, "process", StringComparison.OrdinalIgnoreCase));

        var package =
            artefactResources.First(r => string.Equals(r.Kind, "package", StringComparison.OrdinalIgnoreCase));

        // Looks up the existing key, whatever its casing (for example "Package"), and overwrites
        // it instead of adding a second, differently cased entry.
        var processVersionProp = process.Spec.Keys.First(k =>
            string.Equals(k, "package", StringComparison.OrdinalIgnoreCase));

        process.Spec[processVersionProp] = new Dictionary<string, object> { { "key", package.Key } };

        process.Dependencies.Add(new ResourceDependency { Kind = package.Kind, Name = package.Name });
    }

    private async Task<Dictionary<ResourceIdentifier, (Models.Response.ResourceMetadata Metadata,
            ResourceMetadataVersion Version)>>
        GetResourcesToCreateAsync(string projectType, CancellationToken cancellationToken)
    {
        var resourceIdentifiers = _projectConfigurationReader.GetTemplateResourcesByType(projectType, true);
        // Flattens the catalogue into one tuple per resource version. Each tuple's Id includes the
        // version Uri, so it can be compared directly with fully versioned template identifiers.
        var metadata = (await _metadataReader.GetAsync(cancellationToken))
            .SelectMany(r => r.Versions.Select(v => (Id: new ResourceIdentifier(r.Kind, r.Type, v.Version.Uri),
                Metadata: r,
                Version: v,
                IsCurrent: v.Version.IsCurrent)))
            .ToArray();

        var ret = new Dictionary<ResourceIdentifier, (Models.Response.ResourceMetadata Metadata,
                ResourceMetadataVersion Version)>();

        foreach (var id in resourceIdentifiers)
        {
            // The split decides how strictly the identifier is matched: by kind and type only, by
            // kind, type and service name, or exactly, version included.
            var (serviceName, version) = id.SplitVersion();

            // no version specified at all, prefer *current* one
            if (serviceName == null)
            {
                var idNoVersion = new ResourceIdentifier(id.Kind, id.Type);
                MatchMetadata(id,
                    metadata.Where(v =>
                        new ResourceIdentifier(v.Id.Kind, v.Id.Type) == idNoVersion).ToArray(),
                    ref ret);
            }
            // no full version specified, prefer all versions from the same service
            else if (version == null)
            {
                var idNoVersion = new ResourceIdentifier(id.Kind, id.Type);
                MatchMetadata(id,
                    metadata.Where(v =>
                        new ResourceIdentifier(v.Id.Kind, v.Id.Type) == idNoVersion &&
                        serviceName.Equals(v.Version.ToServiceName(), StringComparison.OrdinalIgnoreCase)).ToArray(),
                    ref ret);
            }
            // full version is specified, perfect match
            else
            {
                // Array.Find returns the default tuple when nothing matches. The check below spots
                // that by testing every field for its default value.
                var version2 = Array.Find(metadata,
                    v => v.Id == id);

                var (versionId, resource, rver, ok) = version2;
                if (versionId == default && resource == null && rver == null && !ok)
                {
                    _logger.LogError("Version {id} not found in metadata", id.ToString());
                    throw new ArgumentOutOfRangeException($"{id} not found");
                }

                // Add throws ArgumentException if an earlier template entry already resolved to
                // the same identifier.
                ret.Add(version2.Id, (version2.Metadata, version2.Version));
            }
        }

        return ret;
    }

    private void MatchMetadata(ResourceIdentifier id,
        (ResourceIdentifier Id, Models.Response.ResourceMetadata Metadata, ResourceMetadataVersion Version, bool
            IsCurrent)[] versions,
        ref Dictionary<ResourceIdentifier, (Models.Response.ResourceMetadata Metadata, ResourceMetadataVersion Version)
        >
            ret)
    {
        // No candidate version is an error for the template entry, logged and raised as
        // ArgumentOutOfRangeException.
        if (versions.Length == 0)
        {
            _logger.LogError("Version {id} not found in metadata", id.ToString());
            throw new ArgumentOutOfRangeException($"{id} not found");
        }

        // A single candidate is taken even when it is not marked current.
        if (versions.Length == 1)
        {
            ret.Add(versions[0].Id, (versions[0].Metadata, versions[0].Version));
            return;
        }

        // With several candidates, the first one marked current wins, otherwise the first in
        // catalogue order. For example, [v1, v2 current] gives v2, and [v1, v2] with neither
        // current gives v1.
        var current = versions.Where(v => v.IsCurrent);
        var version = current.Any() ? current.First() : versions[0];
        ret.Add(version.Id, (version.Metadata, version.Version));
    }
}
