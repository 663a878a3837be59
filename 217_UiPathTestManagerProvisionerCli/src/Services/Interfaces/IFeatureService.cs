/*
 * Feature service contract keyed by its parameter type. TryEnableWithFallbackAsync falls back to
 * plain EnableAsync unless an implementation declares its own.
 */
using UiPath.TestManager.Provisioner.Cli.Parameters;

namespace UiPath.TestManager.Provisioner.Cli.Services.Interfaces;

public interface IFeatureService<in T> where T : IFeatureCommandParameters
{
    Task<int> EnableAsync(T parameters);
    Task<int> DisableAsync(T parameters);
    Task<int> TryEnableWithFallbackAsync(T parameters) => EnableAsync(parameters);
}
