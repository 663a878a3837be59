/*
 * Maps a domain name to its NetBIOS name by querying the directory. Resolve reads the domain's
 * distinguished name, then the configuration naming context from RootDSE, then searches the
 * Partitions container for the crossRef entry whose ncName equals that distinguished name and
 * returns its nETBIOSName.
 */
using System.DirectoryServices;
using UiPath.IdentityServer.Directory.Abstractions.Interfaces;
using UiPath.Platform.Logging.Abstractions;

namespace UiPath.IdentityServer.Directory.Active;

public class ActiveDirectoryDomainResolver : IDomainResolver
{
    private readonly IUiPathLogger _logger;

    public ActiveDirectoryDomainResolver(IUiPathLogger logger)
        => _logger = logger;

    public string Resolve(string name)
    {
        string? GetPropertyFromEntry(string entryPath, string propertyName)
        {
            // Each lookup binds its own entry and disposes it, and a property with no value yields
            // null.
            using var directoryEntry = new DirectoryEntry(entryPath);
            return directoryEntry.Properties[propertyName].Value?.ToString();
        }

        try
        {
            var distinguishedName = GetPropertyFromEntry($"LDAP://{name}", "distinguishedName");
            var configurationContainer = GetPropertyFromEntry($"LDAP://{name}/RootDSE", "configurationNamingContext");
            using var partitions = new DirectoryEntry($"LDAP://cn=Partitions,{configurationContainer}");
            using var searcher = new DirectorySearcher(partitions);
            searcher.Filter = $"(&(objectCategory=crossRef)(ncName={distinguishedName}))";
            searcher.SearchScope = System.DirectoryServices.SearchScope.Subtree;
            searcher.PropertiesToLoad.Add("nETBIOSName");
            var result = searcher.FindOne();
            return result?.GetPropertyValue<string>("nETBIOSName");
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "Error resolving domain '{name}'", name.AsNotPii());
        }

        return null;
    }
}
