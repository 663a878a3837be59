/*
 * Selects a delegate by module version. Callers register functions with ForVersion and a fallback
 * with ForPreviousVersions, chaining calls through the self-typed T. GetFunction then picks the
 * highest registered version that is not above the provider's current version. The two subclasses
 * invoke the chosen delegate in ExecuteAsync, one for fire-and-forget payloads and one that
 * returns a result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Core.Helpers;

/// <summary>
/// Wrapper class providing a executor of methods mapped against the version of the module.
/// </summary>
public class VersionedExecutorBase<T, TFunc> where T : VersionedExecutorBase<T, TFunc>
{
    private readonly Func<Version> _versionProvider;
    private readonly Dictionary<Version, TFunc> _functions;
    /// <summary>
    /// Stays at its default, null for a delegate type, until ForPreviousVersions is called.
    /// </summary>
    private TFunc _default;
    
    public VersionedExecutorBase(Func<Version> versionProvider)
    {
        _versionProvider = versionProvider;
        _functions = new Dictionary<Version, TFunc>();
    }

    public virtual T ForPreviousVersions(TFunc func)
    {
        _default = func;
        return (T)this;
    }

    public virtual T ForVersion(Version version, TFunc func)
    {
        // Dictionary.Add throws on a duplicate version, so each version can be registered only
        // once.
        _functions.Add(version, func);
        return (T)this;
    }

    public virtual TFunc GetFunction()
    {
        Version currentVersion = _versionProvider();

        if (currentVersion == null)
        {
            return _default;
        }

        // With 1.0 and 2.0 registered and a current version of 1.5, the key is 1.0. With a current
        // version of 0.9 nothing matches, the key is null and the default is used.
        var key = _functions.Keys.Where(x => x <= currentVersion).OrderByDescending(x => x).FirstOrDefault();

        if (key == null)
        {
            return _default;
        }

        return _functions[key];
    }
}

public class VersionedExecutor<T>: VersionedExecutorBase<VersionedExecutor<T>, Func<T, Task>> 
{
    public VersionedExecutor(Func<Version> versionProvider) : base(versionProvider) {}

    public virtual Task ExecuteAsync(T payload)
    {
        return GetFunction()(payload);
    }
}

public class VersionedExecutor<TIn, TOut> : VersionedExecutorBase<VersionedExecutor<TIn, TOut>, Func<TIn, Task<TOut>>>
{
    public VersionedExecutor(Func<Version> versionProvider) : base(versionProvider) {}

    public virtual Task<TOut> ExecuteAsync(TIn payload)
    {
        return GetFunction()(payload);
    }
}
