namespace UiPath.CommandLine.Core.Services;

/// <summary>
/// Keeps the dependencies trace listener attached while it lives.
/// </summary>
public interface IDependenciesTraceService : IDisposable
{
}
