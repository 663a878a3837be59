/*
 * Turns a dependency or a resource reference into a ProjectResourceIdentifier naming the owning
 * service, the resource key and kind, and at most one folder. Both overloads copy the folder into
 * a new FolderInfo instead of sharing it.
 */
using UiPath.ResourceBuilder.Models.Internal;
using UiPath.ResourceBuilder.Models.Request;
using UiPath.Solutions.Core.Abstractions.Models;

namespace UiPath.ResourceBuilder.Models.Helpers.Extensions;

internal static class ProjectResourceIdentifierExtensions
{
    public static ProjectResourceIdentifier ToProjectResourceIdentifier(
        this Dependency dependency, string serviceName, FolderInfo folder)
    {
        // The dependency's Namespace wins, and the caller's service name is used only when
        // Namespace is null.
        var resourceIdentifier = new ProjectResourceIdentifier
        {
            ServiceName = dependency.Namespace ?? serviceName,
            ResourceIdentifier = new ImportResourceIdentifier
            {
                Key = dependency.Key,
                Kind = dependency.Kind,
            }
        };

        // With no folder, Folders is not assigned here.
        if (folder is not null)
        {
            resourceIdentifier.ResourceIdentifier.Folders = [new FolderInfo(folder.FullyQualifiedName, folder.FolderKey) { Path = folder.Path }];
        }

        return resourceIdentifier;
    }

    public static ProjectResourceIdentifier ToProjectResourceIdentifier(
        this ResourceReferenceModel resourceReference, string serviceName)
    {
        // Unlike the dependency overload, the service name always comes from the caller, and the
        // reference's Type is carried over.
        var resourceIdentifier = new ProjectResourceIdentifier
        {
            ServiceName = serviceName,
            ResourceIdentifier = new ImportResourceIdentifier
            {
                Key = resourceReference.Key,
                Kind = resourceReference.Kind,
                Type = resourceReference.Type
            }
        };

        if (resourceReference.Folder is not null)
        {
            resourceIdentifier.ResourceIdentifier.Folders = [new FolderInfo(resourceReference.Folder.FullyQualifiedName, resourceReference.Folder.FolderKey) { Path = resourceReference.Folder.Path }];
        }

        return resourceIdentifier;
    }
}
