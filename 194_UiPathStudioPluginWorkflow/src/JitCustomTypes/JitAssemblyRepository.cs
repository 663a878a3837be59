/*
 * Keeps an in-memory registry of just-in-time compiled custom type assemblies, keyed by entity key
 * name. It writes them to disk through the store service and loads them through the load manager.
 * Every write runs under one async lock and follows the same steps: take the active registry
 * entries plus the new ones, derive a workflow state from that set, persist the set, then load the
 * returned entries into the registry. The registry is an immutable dictionary that is swapped on
 * each add, so lookups run without the lock and see a whole snapshot. Schema and disk reads go
 * straight to the schema writer and store service.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.JitCustomTypes.Interfaces;
using UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.Helpers;
using UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.Interfaces;
using UiPath.StudioCommon.CustomEntities;
using UiPath.Studio.Workflow.Shared.JitCustomTypes.Utils;

namespace UiPath.Studio.Plugin.Workflow.JitCustomTypes;

public class JitAssemblyRepository : IJitAssemblyRepository
{
  private readonly IJitAssemblyStoreService _jitAssemblyStoreHandler;
  private readonly IJitAssemblySchemaWriter _jitAssemblySchemaWriter;
  private readonly IJitAssemblyLoadManager _jitAssemblyLoadManager;
  /// <summary>
  /// Keyed by EntityAssemblyKey.Name and only ever replaced by assignment, so readers outside the
  /// lock always hold a consistent snapshot.
  /// </summary>
  private ImmutableDictionary<string, CustomTypesAssembly> _store;

  /// <summary>
  /// Serialises every path that writes to disk or to _store; InternalLoadGeneratedAssemblyNoLock
  /// relies on its callers holding it.
  /// </summary>
  private readonly AsyncLock _registryLock = new();

  public JitAssemblyRepository(IJitAssemblyLoadManager jitAssemblyLoadManager, IJitAssemblyStoreService jitAssemblyStoreHandler, IJitAssemblySchemaWriter jitAssemblySchemaWriter)
  {
    _jitAssemblyLoadManager = jitAssemblyLoadManager;
    _jitAssemblyStoreHandler = jitAssemblyStoreHandler;
    _jitAssemblySchemaWriter = jitAssemblySchemaWriter;

    _store = ImmutableDictionary<string, CustomTypesAssembly>.Empty;
  }

  /// <summary>
  /// Gets all jit assemblies
  /// </summary>
  /// <returns>A list of jit assemblies that loaded</returns>
  public List<Assembly> GetJitAssemblies()
  {
    // Discarded entries stay in _store but are left out here; each call returns a new list.
    return _store.Values
      .Where(x => !x.IsDiscarded)
      .Select(customTypesAssembly => customTypesAssembly.Assembly)
      .ToList();
  }

  public JitAssemblySchema GetJitAssemblySchema(string projectDirectory)
  {
    return _jitAssemblySchemaWriter.GetJitAssemblySchema(projectDirectory);
  }

  public IEnumerable<CustomTypesAssembly> GetAssembliesFromDisk(string projectDirectory)
  {
    return _jitAssemblyStoreHandler.GetAssembliesFromDisk(projectDirectory);
  }

  public async ValueTask ClearPreviousWorkflowStates(string projectDirectory)
  {
    await _jitAssemblyStoreHandler.ClearPreviousWorkflowStates(projectDirectory);
  }

  /// <summary>
  /// Check if it exists in the repository and return the assembly wrapper
  /// </summary>
  /// <returns>True if the assembly wrapper was found</returns>
  public bool GetJitAssembly(EntityAssemblyKey entityAssemblyKey, out CustomTypesAssembly customAssemblyWrapper)
  {
    // Lookup is by key name only, so an entry is found whether or not it is discarded and whatever
    // its Hash.
    return _store.TryGetValue(entityAssemblyKey.Name, out customAssemblyWrapper);
  }

  public async ValueTask StoreAssembliesAsync(string projectDirectory, IEnumerable<CustomTypesAssembly> customAssemblyWrappers)
  {
    if (UiPath.Shared.StringMethods.IsNullOrEmpty(projectDirectory))
      throw new ArgumentNullException(nameof(projectDirectory), "Project directory cannot be null");
    // The check runs before the lock is taken, so a rejected directory throws without touching
    // disk or registry.
    await StoreAssembliesInternal(projectDirectory, customAssemblyWrappers);
  }

  public async ValueTask<CustomTypesAssembly> LoadGeneratedAssemblyAsync(string projectDirectory, CustomTypesAssembly customAssemblyWrapper, JitAssemblyCompilerCommand compilerCommand)
  {
    using (await _registryLock.Acquire())
    {
      // An entry already registered under the key name is returned as is, even if discarded, and
      // nothing is written or loaded.
      if (_store.TryGetValue(customAssemblyWrapper.Key.Name, out var existingAssembly))
        return existingAssembly;

      // The disk write covers the whole active set, not just the new assembly, and Distinct drops
      // the new wrapper if an equal one is already active. The query reads the _store snapshot
      // taken here, so each enumeration sees the same items.
      var allForCommand = _store.Values.Where(x => !x.IsDiscarded).Append(customAssemblyWrapper).Distinct();
      var state = GetWorkflowState(allForCommand);

      // The command is appended before the disk write, so it stays in the schema even if the write
      // or the lookup below throws.
      _jitAssemblySchemaWriter.AppendCommandToSchema(projectDirectory, compilerCommand);
      var customAssemblies = await _jitAssemblyStoreHandler.TryStoreAssembliesOnDisk(projectDirectory, state, allForCommand);

      // The store service returns its own wrappers; the new one is matched by AssemblyName rather
      // than key name, and that returned wrapper is what gets loaded and registered.
      var customAssembly = customAssemblies.FirstOrDefault(updatedCommand => updatedCommand.AssemblyName.Equals(customAssemblyWrapper.AssemblyName));
      if (customAssembly == null)
        throw new InvalidOperationException("Could not store the new generated type");

      return await InternalLoadGeneratedAssemblyNoLock(customAssembly);
    }
  }

  public async ValueTask StoreSingleAssemblyAsync(string projectDirectory, CustomTypesAssembly customAssemblyWrapper)
  {
    using (await _registryLock.Acquire())
    {
      if (_store.TryGetValue(customAssemblyWrapper.Key.Name, out _))
        return;

      var allForCommand = _store.Values.Where(x => !x.IsDiscarded).Append(customAssemblyWrapper).Distinct();
      var state = GetWorkflowState(allForCommand);
      var customAssemblies = await _jitAssemblyStoreHandler.TryStoreAssembliesOnDisk(projectDirectory, state, allForCommand);

      var customAssembly = customAssemblies.FirstOrDefault(updatedCommand => updatedCommand.AssemblyName.Equals(customAssemblyWrapper.AssemblyName));
      if (customAssembly == null)
        throw new InvalidOperationException("Could not store the new generated type");

      // Same steps as LoadGeneratedAssemblyAsync, but the schema is left unchanged and no result
      // is returned.
      await InternalLoadGeneratedAssemblyNoLock(customAssembly);
    }
  }

  private async ValueTask StoreAssembliesInternal(string projectDirectory, IEnumerable<CustomTypesAssembly> customAssemblyWrappers)
  {
    // With no wrappers nothing is written or loaded and the lock is never taken.
    if (!customAssemblyWrappers.Any())
      return;

    using (await _registryLock.Acquire())
    {
      var allForCommand = _store.Values.Where(x => !x.IsDiscarded).Concat(customAssemblyWrappers).Distinct();
      var state = GetWorkflowState(allForCommand);
      var updatedCommands = await _jitAssemblyStoreHandler.TryStoreAssembliesOnDisk(projectDirectory, state, allForCommand);

      // Only returned entries whose key name is not yet registered are loaded, so entries already
      // in _store keep their existing wrapper and Assembly.
      foreach (var updatedCommand in updatedCommands)
        if (!_store.ContainsKey(updatedCommand.Key.Name))
          await InternalLoadGeneratedAssemblyNoLock(updatedCommand);

    }
  }

  /// <summary>
  /// Caller must hold _registryLock. Loads the file at AssemblyPath, puts the result on the wrapper
  /// and adds or replaces the registry entry under Key.Name; it runs synchronously despite
  /// returning a ValueTask.
  /// </summary>
  private async ValueTask<CustomTypesAssembly> InternalLoadGeneratedAssemblyNoLock(CustomTypesAssembly customAssemblyWrapper)
  {
    _jitAssemblyLoadManager.LoadAssemblyFromPath(customAssemblyWrapper.AssemblyPath, out var assembly);
    customAssemblyWrapper.Assembly = assembly;
    _store = _store.SetItem(customAssemblyWrapper.Key.Name, customAssemblyWrapper);
    return customAssemblyWrapper;
  }

  private WorkflowState GetWorkflowState(IEnumerable<CustomTypesAssembly>? assemblies = null)
  {
    IEnumerable<string> GetAssemblies(IEnumerable<CustomTypesAssembly> b) => b
        .Where(x => !x.IsDiscarded)
        .Select(x => x.AssemblyName);

    IEnumerable<string> GetDiscardedAssemblies(IEnumerable<CustomTypesAssembly> c) => c
        .Where(x => x.IsDiscarded)
        .Select(x => x.AssemblyName);

    Dictionary<string, string> GetDiscardedAssemblyReplacements(IEnumerable<CustomTypesAssembly> d) => d
        .Where(x => x.IsDiscarded)
        .ToDictionary(k => k.AssemblyName, v => v.ReplacementAssemblyName);

    // BundleHash signs only the names of active assemblies, while discarded ones go into separate
    // fields. Example: A active and B discarded with replacement C give the signature of [A],
    // names [B] and map {B: C}. ToDictionary throws if two discarded entries share an
    // AssemblyName, and a null argument falls back to the current _store values.
    var hash = JitAssemblyUtils.GetSignature(GetAssemblies(assemblies ?? _store.Values));
    return new WorkflowState
    {
      BundleHash = hash,
      DiscardedAssemblyNames = GetDiscardedAssemblies(assemblies ?? _store.Values).ToList(),
      DiscardedAssemblyReplacements = GetDiscardedAssemblyReplacements(assemblies ?? _store.Values)
    };
  }

}
