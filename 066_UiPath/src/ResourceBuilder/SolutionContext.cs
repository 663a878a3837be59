/*
 * Holds one solution's path, read-only flag and lazily loaded definition, and reads and writes
 * that definition through an ISolutionDefinitionProvider. A one-slot semaphore serialises loading
 * and saving, so a load cannot interleave with a save. LoadAsync caches the definition until a
 * forced reload. Each SaveChangesAsync overload checks that every resource's named dependencies
 * and files exist and writes the definition unless the context is read-only. It then clears the
 * cache so the next load reads it again. Items is a free-form bag with no locking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.ResourceBuilder.Exceptions;
using UiPath.ResourceBuilder.Helpers;
using UiPath.ResourceBuilder.Models.FileDefinitions;

namespace UiPath.ResourceBuilder;

/// <inheritdoc />
public sealed class SolutionContext : ISolutionContext
{
    private SolutionDefinition? _definition;
    private readonly ISolutionDefinitionProvider _definitionProvider;
    /// <summary>
    /// Only one holder is allowed at a time, and SemaphoreSlim is not reentrant, so code holding it
    /// must not call LoadAsync or SaveChangesAsync.
    /// </summary>
    private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

    /// <inheritdoc/>
    public Dictionary<string, object> Items { get; } = new Dictionary<string, object>();

    /// <summary>
    /// Initializes a new instance of the <see cref="SolutionContext"/> class.
    /// </summary>
    /// <param name="path">Path to the solution.</param>
    public SolutionContext(string path, ISolutionDefinitionProvider definitionProvider) : this(path, false, definitionProvider)
    {
    }

    /// <summary>
    ///  Initializes a new instance of the <see cref="SolutionContext"/> class.
    /// </summary>
    /// <param name="path">Path to the solution.</param>
    /// <param name="isReadOnly">
    /// <see langword="true"/> if the solution shouldn't be saved after <see cref="SaveChangesAsync(CancellationToken)"/> is called.
    /// </param>
    public SolutionContext(string path, bool isReadOnly, ISolutionDefinitionProvider definitionProvider)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(path);
        ArgumentNullException.ThrowIfNull(definitionProvider);
        Path = path;
        IsReadOnly = isReadOnly;
        _definitionProvider = definitionProvider;
    }

    /// <inheritdoc/>
    public string Path { get; private set; }

    /// <inheritdoc/>
    public bool IsReadOnly { get; private set; }

    /// <inheritdoc/>
    public bool IsLoaded => _definition != null;

    /// <inheritdoc/>
    public Task<SolutionDefinition?> LoadAsync(CancellationToken cancellationToken = default)
    {
        return LoadAsync(false, cancellationToken);
    }

    /// <inheritdoc/>
    public async Task<SolutionDefinition?> LoadAsync(bool force, CancellationToken cancellationToken = default)
    {
        await _semaphore.WaitAsync(cancellationToken);
        try
        {
            // A cached definition is reused unless force is set. A null result from the provider
            // is stored as well, so IsLoaded stays false and the next call reads again.
            if (_definition != null && !force)
            {
                return _definition;
            }

            _definition = await GetSolutionDefinitionAsync(cancellationToken);
            return _definition;
        }
        finally
        {
            _semaphore.Release();
        }
    }

    /// <inheritdoc/>
    public Task<SolutionDefinition?> GetSolutionDefinitionAsync(CancellationToken cancellationToken)
    {
        // Reads straight from the provider, bypassing the semaphore and the cache and leaving
        // _definition untouched.
        return _definitionProvider!.ReadAsync(this, cancellationToken);
    }

    /// <summary>
    /// Validates resource dependencies and writes the solution definition.
    /// </summary>
    public async Task SaveChangesAsync(CancellationToken cancellationToken = default)
    {
        await _semaphore.WaitAsync(cancellationToken);
        try
        {
            ValidateResourceDependencies();
            await SaveChanges(_definition, cancellationToken);
            // The cache is cleared even for read-only contexts, so the next LoadAsync reads from
            // the provider again and any in-memory edits are discarded.
            _definition = null;
        }
        finally
        {
            _semaphore.Release();
        }
    }

    public async Task SaveChangesAsync(FileDefinition[] filesToDelete, CancellationToken cancellationToken = default)
    {
        await _semaphore.WaitAsync(cancellationToken);
        try
        {
            // Validation runs before deletion, so a failed check leaves previously saved files in
            // place.
            ValidateResourceDependencies();
            // Atomically delete any previously saved file (e.g. due to ID changes) and write the new solution definition
            await DeleteSavedFilesAsync(filesToDelete, cancellationToken);
            await SaveChanges(_definition, cancellationToken);
            _definition = null;
        }
        finally
        {
            _semaphore.Release();
        }
    }


    private Task SaveChanges(SolutionDefinition? solution, CancellationToken cancellationToken = default)
    {
        // Nothing is written when no definition has been loaded or when the context is read-only.
        if (solution != null && !IsReadOnly)
        {
            return _definitionProvider.WriteAsync(this, solution, cancellationToken);
        }
        return Task.CompletedTask;
    }

    private Task DeleteSavedFilesAsync(FileDefinition[] filesToDelete, CancellationToken cancellationToken)
    {
        if (IsReadOnly)
        {
            return Task.CompletedTask;
        }
        return _definitionProvider.DeleteFilesAsync(this, filesToDelete, cancellationToken);
    }

    private void ValidateResourceDependencies()
    {
        // Validation is skipped when nothing is loaded or the context is read-only, so saving a
        // read-only context never raises dependency errors.
        if (_definition is null || IsReadOnly) return;

        // Resources are keyed by lower-cased kind and name; for example, a dependency of kind
        // "Queue" named "Orders" matches a resource of kind "queue" named "orders".
        var definedResources = _definition.Resources
            .GroupBy(r => (Kind: r.Kind.ToLowerInvariant(), Name: r.Name.ToLowerInvariant()))
            .ToDictionary(g => g.Key, g => g.ToList());

        var missingResourceDeps = new List<ResourceDependency>();
        var missingFileDeps = new List<ResourceFileDependency>();

        foreach (var resource in _definition.Resources)
        {
            foreach (var dep in resource.Dependencies)
            {
                // Dependencies and file entries that have no name are ignored rather than reported
                // as missing.
                if (string.IsNullOrEmpty(dep.Name)) continue;

                var key = (Kind: dep.Kind.ToLowerInvariant(), Name: dep.Name.ToLowerInvariant());
                if (!definedResources.ContainsKey(key))
                {
                    missingResourceDeps.Add(dep);
                }
            }

            foreach (var fileDep in resource.Files)
            {
                if (string.IsNullOrEmpty(fileDep.FileName)) continue;

                // File entries are matched case-insensitively on kind, and on the file's Name
                // against the dependency's FileName, scanning all files for each dependency.
                var exists = _definition.Files.Any(f =>
                    string.Equals(f.Kind, fileDep.Kind, StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(f.Name, fileDep.FileName, StringComparison.OrdinalIgnoreCase));

                if (!exists)
                {
                    missingFileDeps.Add(fileDep);
                }
            }
        }

        // Missing resource dependencies are reported first, with the available resource names
        // grouped by kind and sorted case-insensitively. File problems surface only once those
        // dependencies are resolved.
        if (missingResourceDeps.Count > 0)
        {
            var availableResources = _definition.Resources
                .GroupBy(r => r.Kind, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key,
                    g => g.Select(r => r.Name).OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToList(),
                    StringComparer.OrdinalIgnoreCase);

            throw new ResourceDependencyNotFoundException(missingResourceDeps.ToArray(), availableResources, null);
        }

        if (missingFileDeps.Count > 0)
        {
            throw new FileDependencyNotFoundException(missingFileDeps, _definition, this);
        }
    }

    /// <inheritdoc/>
    public override string ToString()
    {
        return Path;
    }
}
