using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UiPath.ResourceBuilder.Exceptions;
using UiPath.ResourceBuilder.Helpers;
using UiPath.ResourceBuilder.Localization;
using UiPath.ResourceBuilder.Models.Helpers;

namespace UiPath.ResourceBuilder.Models.FileDefinitions;

/// <summary>
/// Describes a solution structure
/// </summary>
public class SolutionDefinition : ExtensibleEntity<Guid>
{
    private Guid _rootFolderKey = Guid.Empty;

    /// <summary>
    /// The revision level to which the structure of this descriptor should adhere
    /// </summary>
    public required string DocVersion { get; set; }

    /// <summary>
    /// Declarations of resources that are part of the solution
    /// </summary>
    public HashSet<ResourceDefinition> Resources { get; set; } = [];

    /// <summary>
    /// Declarations of folders that are part of the solution
    /// </summary>
    public HashSet<FolderDefinition> Folders { get; set; } = [];

    /// <summary>
    /// Declarations of files that are part of the solution
    /// </summary>
    public HashSet<FileDefinition> Files { get; set; } = [];

    /// <summary>
    /// Returns the resource declaration with the given key if found, otherwise null
    /// </summary>
    public ResourceDefinition GetResourceOrDefault(string resourceKey)
    {
        // Keys are compared ordinally and case-sensitively here, unlike the name lookups below.
        return Resources.FirstOrDefault(x => x.Key == resourceKey);
    }

    /// <summary>
    /// Returns the resource declaration with the given resource key if found, otherwise throws <see cref="NotFoundException"/>
    /// </summary>
    /// <param name="resourceKey">Unique resource key from schema</param>
    /// <returns>The resource declaration</returns>
    /// <exception cref="NotFoundException"></exception>
    public ResourceDefinition GetResource(string resourceKey)
    {
        return GetResourceOrDefault(resourceKey)
               ?? throw new NotFoundException("1000",
                   LocalizableMessage.CreateString("SolutionResourceKeyNotFound", resourceKey));
    }

    /// <summary>
    /// Returns the first resource declaration with the given name and kind if found, otherwise returns null
    /// </summary>
    /// <param name="name">The resource name, case insensitive comparison</param>
    /// <param name="kind">The resource kind, case insensitive comparison</param>
    /// <returns>The resource declaration</returns>
    public ResourceDefinition GetResource(string name, string kind)
        => Resources.FirstOrDefault(x =>
            string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase) &&
            string.Equals(x.Kind, kind, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// Returns the first resource declaration with the given name, kind, and type if found, otherwise returns null
    /// </summary>
    /// <param name="name">The resource name, case insensitive comparison</param>
    /// <param name="kind">The resource kind, case insensitive comparison</param>
    /// <param name="type">The resource type (optional), case insensitive comparison
    /// If null, only name and kind are used for matching</param>
    /// <returns>The resource declaration</returns>
    public ResourceDefinition GetResource(string name, string kind, string type)
    {
        // When type is given, resources with the matching name and kind but a different type are
        // skipped rather than used as a fallback.
        IEnumerable<ResourceDefinition> resources = Resources.Where(x =>
            string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase) &&
            string.Equals(x.Kind, kind, StringComparison.OrdinalIgnoreCase));

        if (type is null)
        {
            return resources.FirstOrDefault();
        }

        return resources.FirstOrDefault(r => string.Equals(r.Type, type, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Returns the resource declaration with the given project key and kind if found, otherwise throws <see cref="NotFoundException"/>
    /// </summary>
    public ResourceDefinition GetResource(Guid projectKey, string kind)
        => Resources.FirstOrDefault(x =>
               x.ProjectKey == projectKey && string.Equals(x.Kind, kind, StringComparison.OrdinalIgnoreCase))
           ?? throw new NotFoundException("1000",
               LocalizableMessage.CreateString("SolutionResourceKindProjectKeyNotFound",
                   projectKey, kind));

    /// <summary>
    /// Returns if resource given key is found, along with the resource
    /// </summary>
    public bool TryGetResource(string resourceKey, out ResourceDefinition resource)
    {
        // On a miss, resource is set to the shared Default, not to null.
        var val = Resources.FirstOrDefault(x => x.Key == resourceKey);
        var result = val is not null;
        resource = val ?? ResourceDefinition.Default;

        return result;
    }

    /// <summary>
    /// Returns the <see cref="FolderDefinition"/> with given key, otherwise throws <see cref="NotFoundException"/>
    /// </summary>
    /// <exception cref="NotFoundException"></exception>
    public FolderDefinition GetFolder(Guid folderKey)
    {
        return Folders.FirstOrDefault(x => x.Key == folderKey)
               ?? throw new NotFoundException("1001",
                   LocalizableMessage.CreateString("Folder_NotFound", folderKey, Key));
    }

    /// <summary>
    /// Returns the <see cref="FileDefinition"/> with given name, otherwise throws <see cref="NotFoundException"/>
    /// </summary>
    /// <exception cref="NotFoundException"></exception>
    public FileDefinition GetFile(string fileName)
    {
        return Files.FirstOrDefault(x => string.Equals(x.Name, fileName, StringComparison.OrdinalIgnoreCase))
               ?? throw new NotFoundException("1008",
                   LocalizableMessage.CreateString("File_NotFound", fileName, Key));
    }

    /// <summary>
    /// Finds the file associated with the given resource
    /// </summary>
    /// <param name="resource">Resource whose file we're looking for</param>
    /// <returns><see cref="FileDefinition"/> the first file associated with the given resource</returns>
    /// <exception cref="BadRequestException">Thrown when the resource has no files</exception>
    public FileDefinition GetResourceFile(ResourceDefinition resource)
    {
        if (resource.Files.Count == 0)
            throw new BadRequestException("2017",
                LocalizableMessage.CreateString("ResourceHasNoFile"));

        // Only the first file in the set is used. HashSet does not guarantee any order, so with
        // several files the choice is arbitrary.
        return GetFile(resource.Files.First().FileName);
    }

    /// <summary>
    /// Two folders whose names differ only in case make ToDictionary throw.
    /// </summary>
    public Dictionary<string, FolderDefinition> GetFolderDictionary() =>
        Folders.ToDictionary(x => x.FullyQualifiedName, x => x, StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Given a <see cref="ResourceDefinition"/>, adds it to the <see cref="SolutionDefinition"/>
    /// </summary>
    /// <param name="resource">The <see cref="ResourceDefinition"/> to add</param>
    /// <exception cref="InvalidOperationException">Thrown when a resource with the same key exists in the solution</exception>
    public void AddResource(ResourceDefinition resource)
    {
        if (Resources.Any(x => x.Key == resource.Key))
            throw new InvalidOperationException(
                $"Cannot add resource ({resource.Kind}, {resource.Name}) to solution due to duplicate key {resource.Key}");

        Resources.Add(resource);
    }

    /// <summary>
    /// Given a <see cref="ResourceDefinition"/>, adds it to the <see cref="SolutionDefinition"/> while ensuring the field <br/>
    /// Name is unique within the solution, appending a numeric postfix if necessary.
    /// </summary>
    /// <param name="resource">The <see cref="ResourceDefinition"/> to add</param>
    /// <exception cref="InvalidOperationException">Thrown when a resource with the same key exists in the solution</exception>
    public ResourceDefinition AddResourceWithUniqueName(ResourceDefinition resource)
    {
        // Matches the exact name or the name plus "_digits", case-insensitively. The name is
        // escaped so its characters are taken literally, and the timeout limits matching time.
        Regex sameNameRegex = new(
            $"^{Regex.Escape(resource.Name)}(_\\d+)?$",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant,
            TimeSpan.FromMilliseconds(200));

        // Only resources of the same kind count as clashes.
        var similarResources = Resources.Where(r =>
            sameNameRegex.IsMatch(r.Name)
            && string.Equals(r.Kind, resource.Kind, StringComparison.OrdinalIgnoreCase)).ToList();

        // OriginalName is recorded before any suffix is added.
        resource.OriginalName = resource.Name;

        if (similarResources.Count > 0)
        {
            // The suffix is one above the highest existing number. For "Proc" and "Proc_3" the new
            // name is "Proc_4". An exact match alone counts as 0, giving "_1".
            int maxNumber = similarResources.Select(x => x.Name.GetResourceNumber()).Max();
            resource.Name += $"_{maxNumber + 1}";

            // A "name" entry in Spec is kept in step with the suffixed name, but only if one
            // already exists.
            if (resource.Spec.ContainsKey("name"))
            {
                resource.Spec["name"] = resource.Name;
            }
        }

        // A duplicate key still throws here, after Name and Spec have already been changed on the
        // passed resource.
        AddResource(resource);
        return resource;
    }

    /// <summary>
    /// Given a <see cref="ResourceDefinition"/>, removes it from the <see cref="SolutionDefinition"/>
    /// </summary>
    /// <param name="resource">The <see cref="ResourceDefinition"/> to remove</param>
    public void RemoveResource(ResourceDefinition resource)
        => Resources.Remove(resource);

    public bool AddFile(FileDefinition file)
    {
        // A duplicate key is reported by returning false rather than throwing as AddResource does.
        if (Files.Any(x => x.Key == file.Key))
        {
            return false;
        }

        Files.Add(file);
        return true;
    }

    /// <summary>
    /// Retrieves the root folder associated with this solution.
    /// </summary>
    /// <returns>The root <see cref="FolderDefinition"/> if it exists, else returns first folder with 'key' to be used as root</returns>
    public FolderDefinition GetRootFolder() =>
        Folders.FirstOrDefault(x => x.Key == RootFolderKey) ?? // look for a folder with the RootFolderKey
        Folders.FirstOrDefault(x => x.Key == Key) ?? // look for a root folder based on the solution key
        Folders.FirstOrDefault(); // look for first folder as an alternate root

    public Guid RootFolderKey
    {
        get
        {
            // The key is derived from the solution key only once, because an empty value marks it
            // as not yet computed.
            if (_rootFolderKey == Guid.Empty)
            {
                _rootFolderKey = GuidGenerator.From(Key);
                // Replace existing root folder values with the computed values only if we generated the Guid.
                var rootFolder = GetRootFolder();
                if (rootFolder is not null)
                {
                    rootFolder.Key = _rootFolderKey;
                    rootFolder.Path = _rootFolderKey.ToString();
                }
            }

            return _rootFolderKey;
        }
    }

    public static FolderDefinition BuildRootFolder(Guid solutionKey, string fqn = null)
    {
        // The root key comes from the same GuidGenerator.From(solutionKey) that RootFolderKey
        // uses, so the two agree.
        var rootFolderKey = GuidGenerator.From(solutionKey);
        return new FolderDefinition
        {
            Key = rootFolderKey,
            FullyQualifiedName = fqn ?? "Solution Folder",
            Path = rootFolderKey.ToString(),
        };
    }
}
