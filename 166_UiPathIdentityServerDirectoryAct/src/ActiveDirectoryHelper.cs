/*
 * Locates domains and forests, follows their bidirectional trusts, looks up principals and parses
 * account identifiers. A principal lookup returns a PrincipalWrapper that opens a PrincipalContext
 * for the domain immediately but runs FindByIdentity only when Principal is first read. The caller
 * must dispose the wrapper to release both the principal and the context. The parsing methods turn
 * backslash and at-sign forms into a domain and name pair, and differ in which separators they
 * accept.
 */
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices.ActiveDirectory;
using UiPath.Platform.Logging.Abstractions;

namespace UiPath.IdentityServer.Directory.Active;

public static class ActiveDirectoryHelper
{
    public static Domain GetDomain(string domainName)
    {
        return System.DirectoryServices.ActiveDirectory.Domain.GetDomain(
            new DirectoryContext(DirectoryContextType.Domain, domainName));
    }

    public static IEnumerable<string> GetTrustedDomainNames(Domain domain, IUiPathLogger logger)
    {
        // Only bidirectional trusts are kept. ToList runs the query inside this call, so
        // unreadable trust entries are logged and skipped here.
        return domain.GetAllTrustRelationships()
            .AsSafeEnumerable<TrustRelationshipInformation>(logger)
            .Where(t => t.TrustDirection == TrustDirection.Bidirectional)
            .Select(t => t.TargetName).ToList();
    }

    public static IEnumerable<string> GetTrustedForestDomainNames(Domain domain, IUiPathLogger logger)
    {
        // Follows each bidirectional forest trust, opens the target forest and collects the names
        // of its domains. A forest that cannot be opened is logged and adds nothing, rather than
        // failing the whole list.
        return domain.Forest.GetAllTrustRelationships()
            .AsSafeEnumerable<TrustRelationshipInformation>(logger)
            .Where(t => t.TrustDirection == TrustDirection.Bidirectional)
            .Select(t => t.TargetName)
            .SelectMany(domainName =>
            {
                try
                {
                    using var forest = GetForest(domainName);
                    return forest.Domains.AsSafeEnumerable<Domain>(logger).Select(d => d.Name);
                }
                catch (Exception exception)
                {
                    logger?.LogError(exception, "Could not retrieve '{domainName}' forest.", domainName.AsNotPii());
                    return Enumerable.Empty<string>();
                }
            }).ToList()!;
    }

    public static Forest GetForest(string domainName)
    {
        return Forest.GetForest(new DirectoryContext(DirectoryContextType.Forest, domainName));
    }

    /// <summary>
    /// Example: ("CORP", "user1") gives "user1@corp"; only the domain part is lowercased.
    /// </summary>
    public static string AddDomainToName(string domain, string name) => $"{name}@{domain.ToLower()}";

    public static PrincipalWrapper<UserPrincipal?> GetUserBySid(string domain, string? sid)
    {
        return new PrincipalWrapper<UserPrincipal?>(domain,
            context => UserPrincipal.FindByIdentity(context, IdentityType.Sid, sid!));
    }

    public static PrincipalWrapper<GroupPrincipal?> GetGroupBySid(string domain, string? sid)
    {
        return new PrincipalWrapper<GroupPrincipal?>(domain,
            context => GroupPrincipal.FindByIdentity(context, IdentityType.Sid, sid!));
    }

    public static PrincipalWrapper<UserPrincipal?> GetUserBySam(string domain, string samAccountName)
    {
        return new PrincipalWrapper<UserPrincipal?>(domain,
            context => UserPrincipal.FindByIdentity(context, IdentityType.SamAccountName, samAccountName));
    }

    public static PrincipalWrapper<GroupPrincipal?> GetGroupBySam(string domain, string samAccountName)
    {
        return new PrincipalWrapper<GroupPrincipal?>(domain,
            context => GroupPrincipal.FindByIdentity(context, IdentityType.SamAccountName, samAccountName));
    }

    public static (string Domain, string Name) SeparateDomain(string term)
    {
        if (string.IsNullOrEmpty(term))
        {
            throw new ArgumentException($"identifier is null/empty");
        }

        const string Backslash = "\\";
        const string AtSign = "@";
        var separators = new[] { Backslash, AtSign };

        var splitIdentifier = term.Split(
            separator: separators,
            options: StringSplitOptions.RemoveEmptyEntries);

        if (splitIdentifier.Length != 2)
        {
            throw new ArgumentException($"identifier {term} format is not supported ");
        }

        if (term.Contains(Backslash))
        {
            return (splitIdentifier[0], splitIdentifier[1]);
        }

        if (term.Contains(AtSign))
        {
            return (splitIdentifier[1], splitIdentifier[0]);
        }

        throw new ArgumentException($"Domain not specified for {term}");
    }

    public static (string Domain, string SamAccountName) GetDomainSidSamAccountBackSlashOrAtSign(string identifier)
    {
        if (string.IsNullOrEmpty(identifier))
        {
            throw new ArgumentException($"identifier is null/empty");
        }

        // The at sign is checked before the backslash, and empty pieces are kept. So "user1@"
        // returns an empty domain, and "user1@CORP\x" takes "CORP\x" as the domain.
        if (identifier.Contains("@"))
        {
            var splitIdentifier = identifier.Split(
                separator: "@",
                options: StringSplitOptions.None);

            if (splitIdentifier.Length != 2)
            {
                throw new ArgumentException($"identifier {identifier} format is not supported ");
            }

            return (splitIdentifier[1], splitIdentifier[0]);
        }

        if (identifier.Contains("\\"))
        {
            var splitIdentifier = identifier.Split(
                separator: "\\",
                options: StringSplitOptions.None);

            if (splitIdentifier.Length != 2)
            {
                throw new ArgumentException($"identifier {identifier} format is not supported ");
            }

            return (splitIdentifier[0], splitIdentifier[1]);
        }

        // With no separator, the whole input is the account name and the domain is empty.
        return ("", identifier);
    }

    /// <summary>
    /// Same as the method above but only the backslash counts, so "user1@corp" comes back whole as
    /// the name with an empty domain.
    /// </summary>
    public static (string Domain, string SamAccountName) GetDomainSidSamAccountBackSlash(string identifier)
    {
        if (string.IsNullOrEmpty(identifier))
        {
            throw new ArgumentException($"identifier is null/empty");
        }

        if (identifier.Contains("\\"))
        {
            var splitIdentifier = identifier.Split(
                separator: "\\",
                options: StringSplitOptions.None);

            if (splitIdentifier.Length != 2)
            {
                throw new ArgumentException($"identifier {identifier} format is not supported ");
            }

            return (splitIdentifier[0], splitIdentifier[1]);
        }

        return ("", identifier);
    }
}

/// <summary>
/// Owns a PrincipalContext and the principal found through it. Dispose it after use so that both
/// are released, principal first.
/// </summary>
public sealed class PrincipalWrapper<T> : IDisposable where T : Principal?
{
    private readonly Func<PrincipalContext, T> _creator;
    private readonly PrincipalContext _context;
    private T? _principal;

    public PrincipalWrapper(string domain, Func<PrincipalContext, T> creator)
    {
        _creator = creator;
        _context = new PrincipalContext(ContextType.Domain, domain);
    }

    /// <summary>
    /// The creator runs on first read and its result is cached. A null result is not cached, so
    /// every later read queries the directory again.
    /// </summary>
    public T? Principal => _principal ??= _creator(_context);

    public void Dispose()
    {
        _principal?.Dispose();
        _context?.Dispose();
    }
}
