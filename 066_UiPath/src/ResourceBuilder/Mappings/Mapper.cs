/*
 * Converts between the external client models (first-party service, resource catalog and
 * automation solutions) and the builder's own definition, response and overwrite models, with one
 * stateless static method per pair of types. The first-party service path runs in two steps:
 * SolutionResources becomes FpsSolutionResources, and each resource in it then becomes a
 * ResourceDefinition. ResourceDefinition is in turn projected into listing, entity, export and
 * deployment shapes. Overwrites are converted both ways between the SDK and handler models. Enum
 * conversions match member names case-insensitively and fall back to a fixed default, so they
 * never throw. Missing collections mostly become empty ones rather than null.
 */
using UiPath.ResourceBuilder.Clients.AutomationSolutions;
using UiPath.ResourceBuilder.Clients.FirstPartyService;
using UiPath.ResourceBuilder.Clients.ResourceCatalog;
using UiPath.ResourceBuilder.Clients.ResourceCatalog.Models;
using UiPath.ResourceBuilder.Handlers.Deployments;
using UiPath.ResourceBuilder.Handlers.Overwrites;
using UiPath.ResourceBuilder.Handlers.Overwrites.Models;
using UiPath.ResourceBuilder.Models;
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.ResourceBuilder.Models.Internal;
using UiPath.ResourceBuilder.Models.Response;
using UiPath.Solutions.Core.Abstractions;
using UiPath.Solutions.Core.Abstractions.Models;
using DeploymentResource = UiPath.ResourceBuilder.Models.Response.DeploymentResource;
using FolderType = UiPath.ResourceBuilder.Clients.ResourceCatalog.FolderType;
using SolutionResources = UiPath.ResourceBuilder.Clients.FirstPartyService.SolutionResources;

namespace UiPath.ResourceBuilder.Mappings;

/// <summary>
///     Provides mapping methods to convert domain models to DTOs.
/// </summary>
public static class Mapper
{
    /// <summary>
    /// Only the fully qualified name is carried over; Path is always set to an empty string,
    /// because a ResourceFolderDependency offers nothing to fill it from.
    /// </summary>
    public static SolutionFolder Map(ResourceFolderDependency source)
    {
        return new SolutionFolder
        {
            FullyQualifiedName = source.FullyQualifiedName,
            Path = string.Empty
        };
    }

    /// <summary>
    ///     Converts ResourceFolderDependency to a FolderReference for deployment resources.
    /// </summary>
    public static FolderReference MapToFolderReference(ResourceFolderDependency source)
    {
        return new FolderReference
        {
            Key = Guid.Empty, // We don't have access to the actual folder key at this point
            FullyQualifiedName = source.FullyQualifiedName
        };
    }

    /// <summary>
    ///     Converts ResourceDefinition to SolutionResource (for listing) without mapping folders
    /// </summary>
    public static SolutionResource MapToSolutionResource(ResourceDefinition source)
    {
        // Builds the listing shape without resolving folders: a null Folders becomes an empty
        // list, and Description comes from the "description" key of Spec. For example, a Spec of {
        // "description": "Invoice bot" } gives "Invoice bot", while a missing Spec, a missing key
        // or a null value all give an empty string.
        return new SolutionResource
        {
            ApiVersion = source.ApiVersion,
            Key = source.Key,
            Name = source.Name,
            Kind = source.Kind,
            Folders = source.Folders?.Select(Map).ToList() ?? [],
            Description = source.Spec?.GetValueOrDefault("description")?.ToString() ?? string.Empty,
            Type = source.Type
        };
    }

    /// <summary>
    ///     Converts ResourceDefinition to SolutionResource (for listing) with mapped folders
    /// </summary>
    public static SolutionResource MapToSolutionResource(this ResourceDefinition resourceDefinition,
        SolutionDefinition solutionDefinition)
    {
        // Builds the base mapping first, so the folder list already exists, and only then lets
        // MapFolders adjust it against the solution definition. The same instance is returned.
        var solutionResource = MapToSolutionResource(resourceDefinition);
        solutionResource.MapFolders(solutionDefinition);

        return solutionResource;
    }

    /// <summary>
    ///     Converts ResourceDefinition to SolutionResource (for listing) with mapped folders
    /// </summary>
    public static SolutionResource MapToSolutionResource(this ResourceDefinition resourceDefinition,
        Dictionary<string, FolderDefinition> foldersDictionary)
    {
        // Same two steps as the overload above, except that the folders are resolved against a
        // prepared dictionary keyed by string rather than against a whole SolutionDefinition.
        var solutionResource = MapToSolutionResource(resourceDefinition);
        solutionResource.MapFolders(foldersDictionary);

        return solutionResource;
    }

    /// <summary>
    /// A null definition does not throw; it yields a ResourceOverwritesDto with every property at
    /// its default.
    /// </summary>
    public static ResourceOverwritesDto MapToResourceOverwritesDto(ResourceDefinition? source)
    {
        // The guard is needed because the method is called with a nullable argument, and the
        // property reads below would otherwise throw on null.
        if (source == null)
            return new ResourceOverwritesDto();

        return new ResourceOverwritesDto
        {
            SolutionResourceKey = source.Key,
            Name = source.Name,
            Kind = source.Kind,
            Type = source.Type
        };
    }

    /// <summary>
    /// Copies only the identity fields (api version, key, name, kind, type); folders, spec and
    /// description are left out of the entity shape.
    /// </summary>
    public static SolutionResourceEntity MapToSolutionResourceEntity(ResourceDefinition source)
    {
        return new SolutionResourceEntity
        {
            ApiVersion = source.ApiVersion,
            Key = source.Key,
            Name = source.Name,
            Kind = source.Kind,
            Type = source.Type
        };
    }

    /// <summary>
    /// Like the entity mapping, but the Dependencies property is also assigned so that exported
    /// items can list what they depend on.
    /// </summary>
    public static ExportableSolutionResourceItem MapToExportableSolutionResourceEntity(ResourceDefinition source)
    {
        return new ExportableSolutionResourceItem
        {
            ApiVersion = source.ApiVersion,
            Key = source.Key,
            Name = source.Name,
            Kind = source.Kind,
            Type = source.Type,
            Dependencies = source.Dependencies
        };
    }

    /// <summary>
    ///     Converts ResourceDefinition to DeploymentResource (for deployment)
    /// </summary>
    public static DeploymentResource MapToDeploymentResource(ResourceDefinition source)
    {
        // Unlike Map(ResourceDefinition) below, this leaves Description unset. Each folder becomes
        // a FolderReference through MapToFolderReference, and a null Folders becomes an empty
        // list.
        return new DeploymentResource
        {
            Key = source.Key,
            Name = source.Name,
            Kind = source.Kind,
            Type = source.Type,
            Folders = source.Folders?.Select(MapToFolderReference).ToList() ?? [],
            ApiVersion = source.ApiVersion
        };
    }

    /// <summary>
    /// Same mapping as MapToDeploymentResource, with Description read from the "description" spec
    /// key in the same way as MapToSolutionResource.
    /// </summary>
    public static DeploymentResource Map(ResourceDefinition source)
    {
        return new DeploymentResource
        {
            Key = source.Key,
            Name = source.Name,
            Kind = source.Kind,
            Description = source.Spec?.GetValueOrDefault("description")?.ToString() ?? string.Empty,
            Folders = source.Folders?.Select(MapToFolderReference).ToList() ?? [],
            Type = source.Type,
            ApiVersion = source.ApiVersion
        };
    }

    /// <summary>
    /// Resources is enumerated without a null check, so the source must carry a non-null
    /// collection; each item goes through MapToSolutionResourceEntity, and order is kept.
    /// </summary>
    public static SolutionEntities MapToSolutionEntities(SolutionDefinition source)
    {
        return new SolutionEntities
        {
            DocVersion = source.DocVersion,
            Resources = source.Resources.Select(MapToSolutionResourceEntity).ToList()
        };
    }

    /// <summary>
    /// Projects every resource through MapToExportableSolutionResourceEntity, keeping order; as
    /// above, Resources must not be null.
    /// </summary>
    public static ExportableSolutionItems MapToExportableSolutionEntities(SolutionDefinition source)
    {
        return new ExportableSolutionItems
        {
            ExportableItems = source.Resources.Select(MapToExportableSolutionResourceEntity).ToList()
        };
    }

    /// <summary>
    /// Changes the given destination in place and returns it, so the caller's object is modified.
    /// Whenever the source has no Overwrite, ReprovisioningIndex is raised by one. For example, an
    /// index of 2 with a null overwrite becomes 3, while a non-null overwrite leaves it at 2.
    /// </summary>
    public static Handlers.Overwrites.Models.ResourceOverwrite Map(this ResourceOverwriteModel source,
        Handlers.Overwrites.Models.ResourceOverwrite destination)
    {
        destination.SolutionResourceKey = source.SolutionResourceKey;
        destination.Overwrite = source.Overwrite;
        // When an overwrite is present, its fields are copied into a new handler Overwrite,
        // including Kind, instead of keeping the source's object.
        if (source.Overwrite == null) destination.Overwrite = null;
        else
            destination.Overwrite = new Handlers.Overwrites.Models.Overwrite
            {
                ResourceKey = source.Overwrite.ResourceKey,
                ResourceName = source.Overwrite.ResourceName,
                FolderKey = source.Overwrite.FolderKey,
                FolderFullyQualifiedName = source.Overwrite.FolderFullyQualifiedName,
                FolderPath = source.Overwrite.FolderPath,
                Type = source.Overwrite.Type,
                Kind = source.Overwrite.Kind
            };

        // The check reads the destination after the assignment above, so it is true exactly when
        // the source overwrite was null.
        if (destination.Overwrite == null)
            destination.ReprovisioningIndex++;

        return destination;
    }

    /// <summary>
    /// Starts a new handler model holding only the key and hands it to the two-argument Map. A null
    /// Overwrite therefore raises ReprovisioningIndex once above the new object's starting value.
    /// </summary>
    public static Handlers.Overwrites.Models.ResourceOverwrite Map(this ResourceOverwriteModel source)
    {
        var model = new Handlers.Overwrites.Models.ResourceOverwrite
        {
            SolutionResourceKey = source.SolutionResourceKey
        };

        return Map(source, model);
    }

    /// <summary>
    ///     Converts FPS solution resource to ResourceDefinition
    /// </summary>
    public static ResourceDefinition Map(this FpsSolutionResourceOfDictionaryOfStringAndObject source)
    {
        // The resource name is not a field of the source; it comes from the "name" spec key, and
        // is empty if that key or Spec is missing. A null Spec is replaced with an empty
        // dictionary. Null runtime dependencies and null dependencies become empty sets. Each
        // dependency is reduced to a name and kind through Map(Dependency) and gathered into a
        // set.
        return new ResourceDefinition
        {
            Key = source.Key,
            ApiVersion = source.ApiVersion,
            Name = source.Spec?.GetValueOrDefault("name")?.ToString() ?? string.Empty,
            Kind = source.Kind,
            Type = source.Type,
            RuntimeDependencies = source.RuntimeDependencies?.ToHashSet() ?? [],
            Spec = source.Spec ?? new Dictionary<string, object>(),
            Dependencies = source.Dependencies?.Select(Map).ToHashSet() ?? []
        };
    }

    public static ResourceDependency Map(Solutions.Core.Abstractions.Models.Dependency source)
    {
        // A null name becomes an empty string; key, namespace, type and folder details of the
        // dependency are dropped.
        return new ResourceDependency
        {
            Name = source.Name ?? string.Empty,
            Kind = source.Kind
        };
    }

    public static FileDefinition Map(this Solutions.Core.Abstractions.Models.SolutionFile source)
    {
        // A plain field-for-field copy of key, name, url, kind and version into the file
        // definition.
        return new FileDefinition
        {
            Key = source.Key,
            Name = source.Name,
            Url = source.Url,
            Kind = source.Kind,
            Version = source.Version
        };
    }

    /// <summary>
    ///     Converts a collection of ResourceDefinitions to DeploymentResources with mapped folders
    /// </summary>
    public static List<DeploymentResource> MapToDeploymentResources(
        Dictionary<string, FolderDefinition> foldersDictionary,
        IEnumerable<ResourceDefinition> resourceDefinitions)
    {
        // Returns one deployment resource per definition, in input order. An empty input gives an
        // empty list.
        var deploymentResources = new List<DeploymentResource>();
        foreach (var resourceDefinition in resourceDefinitions)
        {
            // Each resource is mapped without its description and then has its folders resolved
            // against the shared dictionary, one by one.
            var deploymentResource = MapToDeploymentResource(resourceDefinition);
            deploymentResource.MapFolders(foldersDictionary);
            deploymentResources.Add(deploymentResource);
        }

        return deploymentResources;
    }

    /// <summary>
    ///     Converts FolderEntityModelDto to ResourceInfo (internal model)
    /// </summary>
    public static ResourceInfo MapToResourceInfo(FolderEntityModelDto source)
    {
        // Null entity key, name, type or description become empty strings. The entity subtype is
        // not copied directly; it is translated by ResourceSubtypeMapper into a solution subtype.
        return new ResourceInfo
        {
            Key = source.EntityKey?.ToString() ?? string.Empty,
            Name = source.EntityName ?? string.Empty,
            Kind = source.EntityType ?? string.Empty,
            Type = ResourceSubtypeMapper.MapResourceToSolutionSubtype(source.EntitySubType),
            Description = source.EntityDescription ?? string.Empty
        };
    }

    /// <summary>
    ///     Converts LocationDto to PublishLocationDto (internal model)
    /// </summary>
    public static PublishLocationDto Map(LocationDto source)
    {
        // Guid.Parse throws if Key is null or not a valid GUID, so a malformed location key fails
        // the whole conversion instead of producing an empty key.
        return new PublishLocationDto
        {
            Name = source.Name,
            Key = Guid.Parse(source.Key),
            IsPersonalWorkspace = source.IsPersonalWorkspace
        };
    }

    /// <summary>
    ///     Converts ResourceOverwrite (internal model) to ResourceOverwrite (SDK DTO)
    /// </summary>
    public static Clients.AutomationSolutions.ResourceOverwrite Map(Handlers.Overwrites.Models.ResourceOverwrite source)
    {
        // The overwrite is rebuilt only when present, and its Type goes through the enum Map. The
        // handler overwrite's Kind has no matching assignment here, so it is not sent to the SDK
        // model.
        return new Clients.AutomationSolutions.ResourceOverwrite
        {
            ReprovisioningIndex = source.ReprovisioningIndex,
            SolutionResourceKey = source.SolutionResourceKey,
            Overwrite = source.Overwrite == null
                ? null
                : new Clients.AutomationSolutions.Overwrite
                {
                    ResourceKey = source.Overwrite.ResourceKey,
                    ResourceName = source.Overwrite.ResourceName,
                    Type = Map(source.Overwrite.Type),
                    FolderFullyQualifiedName = source.Overwrite.FolderFullyQualifiedName,
                    FolderKey = source.Overwrite.FolderKey,
                    FolderPath = source.Overwrite.FolderPath
                }
        };
    }

    /// <summary>
    ///     Converts OverwriteType (internal) to OverwriteType (SDK)
    /// </summary>
    public static Clients.AutomationSolutions.OverwriteType Map(Handlers.Overwrites.Models.OverwriteType source)
    {
        // Matches by member name, ignoring case; a name the SDK enum does not define falls back to
        // Install.
        return Enum.TryParse<Clients.AutomationSolutions.OverwriteType>(source.ToString(), true, out var result)
            ? result
            : Clients.AutomationSolutions.OverwriteType.Install;
    }

    /// <summary>
    ///     Converts DeploymentDto (SDK) to DeploymentResultDto (internal)
    /// </summary>
    public static DeploymentResultDto Map(DeploymentDto source)
    {
        // Only the deployment and package names are carried into the result.
        return new DeploymentResultDto
        {
            DeploymentName = source.DeploymentName,
            PackageName = source.PackageName
        };
    }

    /// <summary>
    ///     Converts DebugResourceOverwrite (SDK) to ResourceOverwrite (internal)
    /// </summary>
    public static Handlers.Overwrites.Models.ResourceOverwrite Map(DebugResourceOverwrite source)
    {
        // The reprovisioning index is copied as is, with no increment. Overwrite is always
        // non-null here, because MapToOverwrite always builds an object from the flat debug
        // fields.
        return new Handlers.Overwrites.Models.ResourceOverwrite
        {
            SolutionResourceKey = source.SolutionResourceKey,
            ReprovisioningIndex = source.ReprovisioningIndex,
            Overwrite = MapToOverwrite(source)
        };
    }

    /// <summary>
    ///     Converts DebugResourceOverwrite (SDK) to Overwrite (internal)
    /// </summary>
    public static Handlers.Overwrites.Models.Overwrite MapToOverwrite(DebugResourceOverwrite source)
    {
        // Reads the overwrite fields straight from the flat debug record. Kind is not set, and
        // Type is converted through the ResourceOverwriteType overload below.
        return new Handlers.Overwrites.Models.Overwrite
        {
            ResourceKey = source.ResourceKey,
            ResourceName = source.ResourceName,
            Type = Map(source.Type),
            FolderFullyQualifiedName = source.FolderFullyQualifiedName,
            FolderKey = source.FolderKey,
            FolderPath = source.FolderPath
        };
    }

    /// <summary>
    ///     Converts ResourceOverwriteType (SDK) to OverwriteType (internal)
    /// </summary>
    public static Handlers.Overwrites.Models.OverwriteType Map(ResourceOverwriteType source)
    {
        // Same name-based, case-insensitive matching as the opposite direction, with Install as
        // the fallback for names the handler enum lacks.
        return Enum.TryParse<Handlers.Overwrites.Models.OverwriteType>(source.ToString(), true, out var result)
            ? result
            : Handlers.Overwrites.Models.OverwriteType.Install;
    }

    /// <summary>
    ///     Converts ResourceMetadataDto to ResourceMetadata (internal model)
    /// </summary>
    public static ResourceMetadata Map(ResourceMetadataDto source)
    {
        // A null Versions becomes an empty array; each version is converted through the
        // ResourceMetadataVersionDto overload.
        return new ResourceMetadata
        {
            Kind = source.Kind,
            Type = source.Type,
            Versions = source.Versions?.Select(Map).ToArray() ?? []
        };
    }

    /// <summary>
    ///     Converts ResourceMetadataVersionDto to ResourceMetadataVersion (internal model)
    /// </summary>
    public static ResourceMetadataVersion Map(ResourceMetadataVersionDto source)
    {
        // FileUploadKinds is enumerated without a null check, but null keys or values inside it
        // become empty strings. A null SupportsDebugProvisioning is read as false, and a null Spec
        // becomes an empty array. The version, replace option, scope and each spec property are
        // converted through the matching Map overloads.
        return new ResourceMetadataVersion
        {
            Version = Map(source.Version),
            FileUpload = source.FileUpload,
            FileUploadKinds = source.FileUploadKinds
                .Select(f => new KeyValuePair<string, string>(f.Key ?? string.Empty, f.Value ?? string.Empty))
                .ToList(),
            SaveFileAtDesignTime = source.SaveFileAtDesignTime,
            VisibleInDesigner = source.VisibleInDesigner,
            InPlaceUpgradeOnSameName = source.InPlaceUpgradeOnSameName,
            ReplaceOption = Map(source.ReplaceOption),
            Scope = Map(source.Scope),
            SupportsDebugProvisioning = source.SupportsDebugProvisioning ?? false,
            SupportsInLineCreation = source.SupportsInLineCreation,
            Spec = source.Spec?.Select(Map).ToArray() ?? []
        };
    }

    /// <summary>
    ///     Converts ResourceVersion (SDK) to ResourceVersion (internal model)
    /// </summary>
    public static Solutions.Core.Abstractions.ResourceVersion Map(Clients.AutomationSolutions.ResourceVersion source)
    {
        // Copies uri, info and the current flag from the SDK version into the abstractions
        // version.
        return new Solutions.Core.Abstractions.ResourceVersion
        {
            Uri = source.Uri,
            Info = source.Info,
            IsCurrent = source.IsCurrent
        };
    }

    /// <summary>
    ///     Converts ReplaceOption (SDK) to ReplaceOption (internal model)
    /// </summary>
    public static Solutions.Core.Abstractions.ReplaceOption Map(Clients.AutomationSolutions.ReplaceOption source)
    {
        // Names missing from the internal enum fall back to None.
        return Enum.TryParse<Solutions.Core.Abstractions.ReplaceOption>(source.ToString(), true, out var result)
            ? result
            : Solutions.Core.Abstractions.ReplaceOption.None;
    }

    /// <summary>
    ///     Converts ResourceScope (SDK) to ResourceScope (internal model)
    /// </summary>
    public static Solutions.Core.Abstractions.ResourceScope Map(Clients.AutomationSolutions.ResourceScope source)
    {
        // Names missing from the internal enum fall back to Folder scope.
        return Enum.TryParse<Solutions.Core.Abstractions.ResourceScope>(source.ToString(), true, out var result)
            ? result
            : Solutions.Core.Abstractions.ResourceScope.Folder;
    }


    /// <summary>
    ///     Converts ResourcePropertyMetadata (AutomationSolutions SDK) to ResourcePropertyMetadata (internal model)
    /// </summary>
    public static Solutions.Core.Abstractions.ResourcePropertyMetadata Map(
        Clients.AutomationSolutions.ResourcePropertyMetadata source)
    {
        // Choices are collected into a set and Symbols into an array, and null lists for either
        // become empty collections. Lookup strategy and property category go through their
        // nullable enum overloads; every other field is copied directly.
        return new Solutions.Core.Abstractions.ResourcePropertyMetadata
        {
            ArrayResourceType = source.ArrayResourceType,
            Choices = source.Choices?.Select(Map).ToHashSet() ?? [],
            DefaultValue = source.DefaultValue,
            ChoiceType = source.ChoiceType,
            ComponentRenderer = source.ComponentRenderer,
            DesignTimeReadOnly = source.DesignTimeReadOnly,
            DisplayOrder = source.DisplayOrder,
            Hidden = source.Hidden,
            IsDesignTimeEditable = source.IsDesignTimeEditable,
            LookupFilter = source.LookupFilter,
            LookupStrategy = Map(source.LookupStrategy),
            Maximum = source.Maximum,
            Minimum = source.Minimum,
            Property = source.Property,
            PropertyCategory = Map(source.PropertyCategory),
            ReadOnly = source.ReadOnly,
            Required = source.Required,
            ReferenceKind = source.ReferenceKind,
            RegularExpression = source.RegularExpression,
            Symbols = source.Symbols?.ToArray() ?? [],
            Type = source.Type
        };
    }

    /// <summary>
    ///     Converts Choice (AutomationSolutions SDK) to Choice (internal model)
    /// </summary>
    public static Solutions.Core.Abstractions.Choice Map(Clients.AutomationSolutions.Choice source)
    {
        // Builds the internal choice from the SDK choice's name and value through its constructor.
        return new Solutions.Core.Abstractions.Choice(source.Name, source.Value);
    }

    /// <summary>
    ///     Converts LookupStrategy (AutomationSolutions SDK) to LookupStrategy (internal model)
    /// </summary>
    public static Solutions.Core.Abstractions.LookupStrategy? Map(Clients.AutomationSolutions.LookupStrategy? source)
    {
        // A null source gives a null string, which TryParse rejects, so null and unrecognised
        // strategies both become None and the result is never null.
        return Enum.TryParse<Solutions.Core.Abstractions.LookupStrategy>(source?.ToString(), true, out var result)
            ? result
            : Solutions.Core.Abstractions.LookupStrategy.None;
    }

    /// <summary>
    ///     Converts SpecPropertyCategory (AutomationSolutions SDK) to SpecPropertyCategory (internal model)
    /// </summary>
    public static Solutions.Core.Abstractions.SpecPropertyCategory? Map(
        Clients.AutomationSolutions.SpecPropertyCategory? source)
    {
        // Null or unmatched categories both become Undefined, so the result is never null and
        // callers cannot tell a missing category from an unrecognised one.
        return Enum.TryParse<Solutions.Core.Abstractions.SpecPropertyCategory>(source?.ToString(), true,
            out var result)
            ? result
            : Solutions.Core.Abstractions.SpecPropertyCategory.Undefined;
    }

    /// <summary>
    ///     Converts ImportResourceIdentifier to ExportResourceIdentifier for export
    /// </summary>
    public static ExportResourceIdentifier Map(this ImportResourceIdentifier source)
    {
        // FolderKeys gathers every non-null folder key in order, skipping null folders and null
        // keys, while FolderKey is the first of them or null. For example, folders [null,
        // {FolderKey = null}, {A}, {B}] give FolderKeys [A, B] and FolderKey A. A null Folders
        // gives an empty list and a null FolderKey.
        return new ExportResourceIdentifier
        {
            Key = source.Key,
            Kind = source.Kind,
            Type = source.Type,
            FolderKeys = source.Folders?.Select(f => f?.FolderKey).Where(f => f != null)
                .Select(f => f.Value).ToList() ?? [],
            FolderKey = source.Folders?.FirstOrDefault(f => f?.FolderKey != null)?.FolderKey
        };
    }

    /// <summary>
    /// Converts SolutionResources (FPS SDK) to FpsSolutionResources
    /// </summary>
    public static FpsSolutionResources Map(this SolutionResources source)
    {
        // A null Files becomes an empty list, but Resources is enumerated directly and must not be
        // null. Each resource goes through the FPS SolutionResource overload, keeping order.
        return new FpsSolutionResources
        {
            Files = source.Files?.Select(Map).ToList() ?? [],
            Resources = [.. source.Resources.Select(Map)],
        };
    }

    /// <summary>
    /// Converts SolutionFile (FPS SDK) to SolutionFile (internal model)
    /// </summary>
    public static Solutions.Core.Abstractions.Models.SolutionFile Map(Clients.FirstPartyService.SolutionFile source)
    {
        // A field-for-field copy of key, kind, name, version and url into the abstractions file.
        return new Solutions.Core.Abstractions.Models.SolutionFile
        {
            Key = source.Key,
            Kind = source.Kind,
            Name = source.Name,
            Version = source.Version,
            Url = source.Url
        };
    }

    /// <summary>
    /// Converts FPS SolutionResource (FPS SDK) to FpsSolutionResourceOfDictionaryOfStringAndObject
    /// </summary>
    public static FpsSolutionResourceOfDictionaryOfStringAndObject Map(
        Clients.FirstPartyService.SolutionResourceOfDictionaryOfStringAndObject source)
    {
        // Spec is copied into a new dictionary, so it must be non-null here. Unlike the other
        // collections, a null Dependencies stays null;
        // Map(FpsSolutionResourceOfDictionaryOfStringAndObject) later turns it into an empty set.
        return new FpsSolutionResourceOfDictionaryOfStringAndObject
        {
            ApiVersion = source.ApiVersion,
            Kind = source.Kind,
            Key = source.Key,
            FolderKeys = source.FolderKeys?.ToList() ?? [],
            Type = source.Type,
            Spec = source.Spec.ToDictionary(kv => kv.Key, kv => kv.Value),
            Dependencies = source.Dependencies?.Select(Map).ToList()
        };
    }

    /// <summary>
    /// Converts FPS Dependency (FPS SDK) to Dependency (internal model)
    /// </summary>
    public static Solutions.Core.Abstractions.Models.Dependency Map(Clients.FirstPartyService.Dependency source)
    {
        // Keeps all dependency fields, including namespace, type and folder details, which
        // Map(Dependency) later drops when it builds a ResourceDependency.
        return new Solutions.Core.Abstractions.Models.Dependency
        {
            Key = source.Key,
            Name = source.Name,
            Namespace = source.Namespace,
            Kind = source.Kind,
            Type = source.Type,
            HasSameFolder = source.HasSameFolder,
            FolderKey = source.FolderKey
        };
    }

    /// <summary>
    ///     Converts FolderEntityModelCursorPaginationResult (RCS SDK) to
    ///     FolderEntityModelCursorPaginationResultDto (internal model)
    /// </summary>
    public static FolderEntityModelCursorPaginationResultDto? Map(this FolderEntityModelCursorPaginationResult? source)
    {
        // A missing page is passed on as null instead of an empty page, so callers must check the
        // result for null.
        if (source == null)
        {
            return null;
        }

        // A null Items becomes an empty list; the counts and the next and previous page cursors
        // are copied unchanged.
        return new FolderEntityModelCursorPaginationResultDto
        {
            Items = source.Items?.Select(Map).ToList() ?? [],
            TotalCount = source.TotalCount,
            NextPage = source.NextPage,
            PreviousPage = source.PreviousPage
        };
    }

    /// <summary>
    ///     Converts FolderEntityModel (RCS SDK) to FolderEntityModelDto (internal model)
    /// </summary>
    public static FolderEntityModelDto Map(FolderEntityModel source)
    {
        // Copies folder and entity fields one to one, except FolderType, which is translated
        // through the RcsFolderType overload.
        return new FolderEntityModelDto
        {
            FolderKey = source.FolderKey,
            FolderName = source.FolderName,
            FolderCode = source.FolderCode,
            FullyQualifiedName = source.FullyQualifiedName,
            FolderType = Map(source.FolderType),
            FolderPath = source.FolderPath,
            EntityKey = source.EntityKey,
            EntityName = source.EntityName,
            EntityDescription = source.EntityDescription,
            EntityType = source.EntityType,
            EntitySubType = source.EntitySubType,
            EntitySource = source.EntitySource
        };
    }

    /// <summary>
    ///     Converts FolderType (RCS SDK) to RcsFolderType (internal model)
    /// </summary>
    public static RcsFolderType? Map(FolderType? source)
    {
        // A null source or a name RcsFolderType does not define both give None, so the nullable
        // result is never actually null.
        return Enum.TryParse<RcsFolderType>(source?.ToString(), true, out var result)
            ? result
            : RcsFolderType.None;
    }
}
