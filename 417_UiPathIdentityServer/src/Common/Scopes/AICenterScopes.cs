/*
 * Expands five AI Center resource names into twenty "AIC.<Resource>.<Access>" scope strings, one
 * for each of Create, View, Edit and Delete access. Each string becomes a Duende ApiScope that is
 * listed in the discovery document. GetCRUDScopes builds the list once when the type is
 * initialized, and GetScopeDefinitions maps it to ApiScopes. GetScopeDescription rebuilds a
 * readable description by cutting the prefix and the access suffix back off each name.
 */
using System.Collections.Generic;
using System.Linq;

using Duende.IdentityServer.Models;

namespace UiPath.IdentityServer.Common.Scopes;

public static class AICenterScopes
{
    public const string ScopePrefix = "AIC.";

    public const string Project = "Project";
    public const string Dataset = "Dataset";
    public const string MLPackages = "MLPackages";
    public const string MLSkills = "MLSkills";
    public const string Pipelines = "Pipelines";

    public const string CreateAccess = "Create";
    public const string ViewAccess = "View";
    public const string EditAccess = "Edit";
    public const string DeleteAccess = "Delete";

    public const string Separator = ".";

    public const string ServiceName = "AICenter";

    /// <summary>
    /// Must stay declared above AllExtended: static initializers run in text order, so moving it
    /// below would hand GetCRUDScopes a null array.
    /// </summary>
    private static readonly string[] AllScopes =
    {
        Project,
        Dataset,
        MLPackages,
        MLSkills,
        Pipelines
    };

    /// <summary>
    /// Names are ordered resource by resource, each as Create, View, Edit, Delete.
    /// </summary>
    public static IReadOnlyCollection<string> AllExtended { get; } = GetCRUDScopes(AllScopes);

    // Scope IDs contain the parents Ids followed by its ID as in: { ParentId.SubScopeId.ID }

    public static ApiScope[] GetScopeDefinitions() =>
            AllExtended
                .Select(scope => new ApiScope
                {
                    Name = scope,
                    DisplayName = scope,
                    Description = GetScopeDescription(scope, ScopePrefix, ServiceName),
                    ShowInDiscoveryDocument = true,
                })
                .ToArray();

    /// <summary>
    /// Example: "AIC.Project.Create" loses the four prefix characters to give "Project.Create",
    /// then the last seven (separator plus "Create") to give "Project", returning "Project create
    /// access in AICenter".
    /// </summary>
    private static string GetScopeDescription(string scope, string scopePrefix, string serviceName)
    {
        var scopeWithoutPrefix = scope[scopePrefix.Length..];
        if (scope.EndsWith(CreateAccess))
        {
            return $"{scopeWithoutPrefix[..^(Separator.Length + CreateAccess.Length)]} {CreateAccess.ToLowerInvariant()} access in {serviceName}";
        }

        if (scope.EndsWith(ViewAccess))
        {
            return $"{scopeWithoutPrefix[..^(Separator.Length + ViewAccess.Length)]} {ViewAccess.ToLowerInvariant()} access in {serviceName}";
        }

        if (scope.EndsWith(EditAccess))
        {
            return $"{scopeWithoutPrefix[..^(Separator.Length + EditAccess.Length)]} {EditAccess.ToLowerInvariant()} access in {serviceName}";
        }

        // Any name not ending in Create, View or Edit is treated as Delete, which holds for every
        // name GetCRUDScopes produces.
        return $"{scopeWithoutPrefix[..^(Separator.Length + DeleteAccess.Length)]} {DeleteAccess.ToLowerInvariant()} access in {serviceName}";
    }

    private static List<string> GetCRUDScopes(IEnumerable<string> scopes)
    {
        var expandedScopes = new List<string>(4 * scopes.Count());
        foreach (var scope in scopes)
        {
            expandedScopes.Add(ScopePrefix + scope + Separator + CreateAccess);
            expandedScopes.Add(ScopePrefix + scope + Separator + ViewAccess);
            expandedScopes.Add(ScopePrefix + scope + Separator + EditAccess);
            expandedScopes.Add(ScopePrefix + scope + Separator + DeleteAccess);
        }

        return expandedScopes;
    }
}
