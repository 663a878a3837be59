using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using System;
using System.Activities.Presentation.Hosting;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.Shared;
using Microsoft.VisualBasic.Activities;
using UiPath.Studio.JitAssemblyCompiler;
using UiPath.Studio.JitAssemblyCompiler.AssemblyManagement.Interfaces;
using UiPath.Studio.JitAssemblyCompiler.AssemblyManagement.Services;
using System.Activities;

namespace UiPath.Studio.Plugin.Workflow.Net6Windows;

/// <summary>
/// Resolves designer types against project assemblies that can be unloaded, and periodically tries
/// to collect assemblies that were replaced.
/// </summary>
internal class DesignerMultiTargetingSupportService : MultiTargetingSupportService, ICollectibleAssemblyRepository, IDisposable
{
    private const int AssemblyCleanupIntervalMilliseconds = 10000;
    private readonly ICollectibleAssemblyCache _collectibleAssemblyCache;
    private readonly IProjectWrapper _projectWrapper;
    private readonly IDispatcherService _dispatcherService;
    private readonly ISyntaxService _syntaxService;
    private readonly IProfile _profile;
    private readonly ITelemetryProvider _telemetryProvider;
    private readonly bool _isEnabled;
    private readonly CancellationTokenSource _cts = new();
    /// <summary>
    /// One slot, so replacement scopes and background cleanup never run at the same time.
    /// </summary>
    private readonly SemaphoreSlim _cleanupSemaphore = new(1);

    /// <summary>
    /// Stores weak references and a marker for each collectible assembly so it can be collected.
    /// </summary>
    private ConcurrentDictionary<WeakReference<Assembly>, byte> _collectibleAssemblyReferences = new();

    public DesignerMultiTargetingSupportService(
        ICollectibleAssemblyCache collectibleAssemblyCache,
        IProjectWrapper projectWrapper,
        IDispatcherService dispatcherService,
        ISyntaxService syntaxService,
        IProfile profile,
        ITelemetryProvider telemetryProvider)
    {
        _projectWrapper = projectWrapper;
        _dispatcherService = dispatcherService;
        _syntaxService = syntaxService;
        _profile = profile;
        _telemetryProvider = telemetryProvider;
        _collectibleAssemblyCache = collectibleAssemblyCache;
        // Background cleanup only starts when the profile flag is set; otherwise Enabled stays
        // false.
        if (_profile.GetFlag("EnableJitAssemblyUnload"))
        {
            _isEnabled = true;
            _dispatcherService.InvokeAsync(AssemblyCleanupBackgroundTask,
                System.Windows.Threading.DispatcherPriority.ApplicationIdle);
        }
    }

    public bool Enabled => _isEnabled;

    public void Dispose()
    {
        // Stops the cleanup loop; an awaiting delay ends with a cancellation exception that the
        // loop traces.
        _cts.Cancel();
    }

    /// <summary>
    /// Runs the replacement work under the cleanup semaphore so the background collector cannot run
    /// in the middle of a swap.
    /// </summary>
    public async Task AssemblyReplacementScope(Func<Task> cleanupTask)
    {
        try
        {
            await _cleanupSemaphore.WaitAsync();
            await cleanupTask();
        }
        finally
        {
            _cleanupSemaphore.Release();
        }
    }

    public async Task<T> AssemblyReplacementScope<T>(Func<Task<T>> cleanupTask)
    {
        try
        {
            await _cleanupSemaphore.WaitAsync();
            return await cleanupTask();
        }
        finally
        {
            _cleanupSemaphore.Release();
        }
    }

    public IEnumerable<Assembly> GetReferencedAssemblies()
    {
        return _collectibleAssemblyCache.GetAssemblies();
    }

    public IEnumerable<WeakReference<Assembly>> GetCollectibleAssemblyReferences()
    {
        var collectibleAssemblyReferences = GetCollectibleAssemblyReferencesInternal();
        return collectibleAssemblyReferences.Keys;
    }

    public override Assembly GetReflectionAssembly(AssemblyName assemblyName)
    {
        // Project assemblies take precedence over anything on disk, matched by simple name only.
        if (_collectibleAssemblyCache.TryGetValue(assemblyName.Name, out Assembly? localAssm)) 
            return localAssm;

        // if the assembly is being collected and we have attempt to resolve it, return null 
        // rather than attempt to load the latest one from the disk
        if (_collectibleAssemblyReferences.Keys
                                         .Select(asm => asm.TryGetTarget(out var activeAssembly)
                                             && activeAssembly.GetName().Name == assemblyName.Name
                                             ? activeAssembly
                                             : null
                                         ).FirstOrDefault(a => a is not null) is not null)
            return null!;
        
        // Only reached when the name is neither cached nor still held by a collectible reference.
        return Assembly.Load(assemblyName);
    }

    public override Type GetReflectionType(Type objectType)
    {
        // Reflection and runtime types are treated as the same; no type projection is done.
        return objectType;
    }

    public override Type GetRuntimeType(Type reflectionType)
    {
        return reflectionType;
    }

    public override bool IsSupportedType(Type type)
    {
        return true;
    }

    public void RegisterLocalAssembly(Assembly assembly)
    {
        var assemblyName = assembly.GetName().Name;
        
        // An assembly with the same name always replaces the previous one.
        _collectibleAssemblyCache.AddOrUpdate(
            assemblyName, 
            assembly, 
            (name, prevAssembly) => assembly);
    }

    /// <summary>
    /// Removes an assembly from local cache and adds a reference, not a strong one, so it can be garbage collected.
    /// </summary>
    /// <param name="assembly"></param>
    public void UnregisterLocalAssembly(Assembly assembly)
    {
        var assemblyName = assembly.GetName().Name;

        // Assemblies are mapped by name, so we only need to know who to remove, not what other one to add
        if (!_collectibleAssemblyCache.TryRemove(assemblyName, out _)) return;
        
        // when stored in a dictionary, a weak reference cannot be collected because the 
        // weak reference object itself is held strongly
        _collectibleAssemblyReferences.TryAdd(new WeakReference<Assembly>(assembly), 3);
        
        // remove references of this assembly from the caching system
        CompilationCachingSettings.Default.ClearCache();
    }

    /// <summary>
    /// Reloads the Intellisense data
    /// </summary>
    /// <remarks>
    /// After an assembly was unloaded, the Intellisense still has references to it. In order to successfully
    /// reload the changed assembly, we need to remove those references and add the latest version of the assemblies,
    /// which will refresh the available methods, properties, fields for their specific type.
    /// </remarks>
    public async Task RefreshIntelliSense(Func<Assembly, bool> shouldRefresh)
    {
        // Dead references are pruned first, so only still-alive old assemblies are removed from
        // the syntax service.
        var collectibleAssemblyReferences = GetCollectibleAssemblyReferences();
        var assembliesToRemove = collectibleAssemblyReferences
                                 .Select(a => a.TryGetTarget(out Assembly? target) ? target : null)
                                 .Where(a => a is not null && _syntaxService.IsAssemblyLoaded(a.FullName!))
                                 .ToArray();
        
        if (assembliesToRemove.Any())
            await _syntaxService.RemoveAssemblyReferences(assembliesToRemove, true);

        var localAssemblies = GetReferencedAssemblies();
        var assembliesToReload = localAssemblies.Where(shouldRefresh).ToArray();

        if (assembliesToReload.Any())
        {
            await _syntaxService.AddAssemblyReferences(assembliesToReload);
        }
    }

    private IDictionary<WeakReference<Assembly>, byte> GetCollectibleAssemblyReferencesInternal()
    {
        // the assembly should be kept until the weak reference is garbage collected 
        // (with all it's contents which include reference to the MethodBody instances)
        foreach (KeyValuePair<WeakReference<Assembly>, byte> c in _collectibleAssemblyReferences.ToImmutableArray())
        {
            if (!c.Key.TryGetTarget(out _))
            {
                _collectibleAssemblyReferences.TryRemove(c);
            }
        }

        return _collectibleAssemblyReferences;
    }

    /// <summary>
    /// Runs every 10 seconds until cancelled; any failure is traced and the loop continues.
    /// </summary>
    private async Task AssemblyCleanupBackgroundTask()
    {
        var random = new Random();
        while(!_cts.IsCancellationRequested)
        {
            try
            {
                await Task.Delay(AssemblyCleanupIntervalMilliseconds, _cts.Token);
                
                try
                {
                    await _cleanupSemaphore.WaitAsync();
                    
                    await PerformBackgroundCleanup(random);
                }
                finally
                {
                    _cleanupSemaphore.Release();
                }
            }
            catch(Exception ex)
            {
                ex.Trace();
            }   
        }
    }

    private async Task PerformBackgroundCleanup(Random random)
    {
        var references = GetCollectibleAssemblyReferencesInternal();
        
        if (!references.Any())
            return;

        // Picks one tracked reference at random per pass, so a single assembly that keeps failing
        // does not block retries of the others.
        var pair = references.ToImmutableArray()[random.Next(references.Count)];
        
        // Set before every collection attempt, not just once.
        VisualBasicSettings.Default.CompilerFactory = proj => new VbJitCompiler(proj);

        // Current project assemblies are passed so they are kept out of the collection attempt; a
        // failure is only reported while the assembly is still alive.
        if (!CollectibleAssemblyUtils.CollectAssembly(pair.Key,
                GetReferencedAssemblies().ToHashSet(), 1000) && pair.Key.TryGetTarget(out var assembly))
        {
            // The project's package dependencies are sent with the failure event to help tie
            // unload failures to packages.
            var dependencies = _projectWrapper.Dependencies
                .Select(d => new AssemblyUnloadFailedPackage { Id = d.Package.Id, Version = d.Package.Version })
                .ToArray();
            Trace.TraceWarning(string.Format(LocalizationResources.strings.CollectibleAssemblyCleanupFailed,
                assembly.FullName));
            _telemetryProvider.FireEvent(
                "Project.AssemblyUnloadFailed",
                new (string, object)[]
                {
                    ("Dependencies", dependencies),
                    ("AssemblyName", assembly.FullName)
                });
        }

        // When the counter reaches zero the reference is dropped; otherwise it is decremented.
        // Example: value 3 gives up after the fourth failed pass.
        if (pair.Value <= 0)
        {
            _collectibleAssemblyReferences.Remove(pair.Key, out _);
        }
        else
        {
            _collectibleAssemblyReferences[pair.Key] = (byte)(pair.Value - 1);
        }
    }
}
