/*
 * Opens a domain context when built, creates the principal lazily through the given factory, and
 * disposes both.
 */
using System;
using System.DirectoryServices.AccountManagement;

namespace UiPath.Orchestrator.Core.DirectoryService;

public sealed class PrincipalWrapper<T> : IDisposable
    where T : Principal
{
    private readonly Func<PrincipalContext, T> _creator;
    private readonly PrincipalContext _context;
    private T _principal;

    public PrincipalWrapper(
        string domain,
        Func<PrincipalContext, T> creator
    )
    {
        _creator = creator;
        _context = new(ContextType.Domain, domain);
    }

    /// <summary>
    /// A null factory result is not cached, so the next read calls the factory again.
    /// </summary>
    public T Principal => _principal ??= _creator(_context);

    public void Dispose()
    {
        // The principal is disposed before the context it came from.
        _principal?.Dispose();
        _context?.Dispose();
    }
}
