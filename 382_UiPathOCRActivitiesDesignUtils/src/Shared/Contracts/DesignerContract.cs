using System;
using System.Diagnostics;
using UiPath.Api;
using UiPath.Studio.Activities.Api;

namespace UiPath.Shared.Contracts;

/// <summary>
/// The design API that the studio hands to the package, usable only where the studio reports the
/// named feature.
/// </summary>
internal class DesignerContract
{
    private readonly object _api;
    private readonly string _featureName;

    public DesignerContract(object api, string featureName)
    {
        _api = api;
        _featureName = featureName;
    }

    public bool IsSupported() => _api is IWorkflowDesignApi && _api is IHasFeature hasFeature && hasFeature.HasFeature(_featureName);

    /// <summary>
    /// The design API without the feature check.
    /// </summary>
    public IWorkflowDesignApi UnSafe() => _api as IWorkflowDesignApi;

    /// <summary>
    /// Runs the call when the feature is supported; otherwise, or when the call throws, the
    /// default value is returned.
    /// </summary>
    public T TryInvoke<T>(Func<DesignerContract, T> call)
    {
        if (!IsSupported())
        {
            return default;
        }

        try
        {
            return call(this);
        }
        catch (Exception ex)
        {
            Trace.TraceError($"The {_featureName} call failed: {ex}");
            return default;
        }
    }
}
