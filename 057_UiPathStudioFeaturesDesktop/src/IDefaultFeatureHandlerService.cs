using System;

using UiPath.Studio.Contracts.Features;

namespace UiPath.Studio.Features.Desktop;

/// <summary>
/// Interface for default feature handler service
/// </summary>
public interface IDefaultFeatureHandlerService
{
    /// <summary>
    /// Registers a feature handler.
    /// </summary>
    /// <param name="handler">Handler to register</param>
    /// <exception cref="ArgumentNullException"><paramref name="handler"/> is <see langword="null"/>.</exception>
    void RegisterHandler(IFeatureValueHandler handler);

    /// <summary>
    /// Returns value for a certain feature
    /// </summary>
    /// <param name="featureId">Feature for which value should be provided</param>
    IFeatureValueHandler TryGetFeatureHandler(FeatureId featureId);

    /// <summary>
    /// Returns value for an opaque element
    /// </summary>
    /// <param name="opaqueElement">Opaque element for which value should be provided</param>
    /// <exception cref="ArgumentNullException"><paramref name="opaqueElement"/> is <see langword="null"/>.</exception>
    IFeatureValueHandler TryGetFeatureHandler(object opaqueElement);

    /// <summary>
    /// Fires the Refresh event
    /// </summary>
    void FireRefresh();
}
